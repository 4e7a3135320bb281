/*
 * Shows or clears the chosen enchant item on the team's enchant panel. UseEnchantItem checks that
 * an item is selected and owned, puts its icon in the EnchItem slot and closes the picker.
 * ClearEnchantItem restores the empty slot and resets the selection. Both then call
 * UpdateEnchant(false).
 */
using UnityEngine;
using LitJson;

public partial class CTeamController : MonoBehaviour {

    public void UseEnchantItem() {
        // Zero means nothing is selected, which is the value ClearEnchantItem sets.
        if (m_nSelEnchItem == 0) {
            Alert("強化アイテムを選択してください。");
            return;
        }


        int nCount = 0;
        // A missing item record counts as zero owned, the same as an empty stack.
        CItemVO itemVO = CGameProxy.Instance.GetItemVO(m_nSelEnchItem);
        if (itemVO != null) {
            nCount = itemVO.Count;
        }

        if (nCount == 0) {
            Alert("選択強化アイテムがありません。");
            return;
        }

        Transform trnfEnch = m_trnfRoot.Find("PanelEnch/PanelBg/HeroBg/EnchItem");
        trnfEnch.Find("Empty").gameObject.SetActive(false);
        trnfEnch.Find("SelItem").gameObject.SetActive(true);

        // Only these two IDs change the sprite; any other ID keeps whatever sprite SelItem already
        // shows.
        if (m_nSelEnchItem == 10302)
            trnfEnch.Find("SelItem").GetComponent<UISprite>().spriteName = "ico_Sucup_50";
        else if (m_nSelEnchItem == 10301)
            trnfEnch.Find("SelItem").GetComponent<UISprite>().spriteName = "ico_Sucup";

        // m_nSelEnchItem is left unchanged here, so the refresh still sees the chosen item.
        CloseEnchantItem();
        UpdateEnchant(false);
    }

    public void ClearEnchantItem() {
        Transform trnfEnch = m_trnfRoot.Find("PanelEnch/PanelBg/HeroBg/EnchItem");
        trnfEnch.Find("Empty").gameObject.SetActive(true);
        trnfEnch.Find("SelItem").gameObject.SetActive(false);
        m_nSelEnchItem = 0;

        UpdateEnchant(false);
    }
}
