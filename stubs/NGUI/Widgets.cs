// Stand-in for NGUI: UIRect, UIWidget and the drawn widgets UILabel, UISprite, UITexture (they keep what is set; nothing is drawn).
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }

	/// The nearest rectangle above this one.
	public UIRect parent
	{
		get
		{
			Transform p = transform.parent;
			if (p == null)
				return null;
			UIRect rect = p.GetComponentInParent<UIRect>();
			// a placeholder parent holds the widget its prefab would have held
			return rect != null ? rect : p.GetComponent<UIWidget>();
		}
	}
}

public class UIWidget : UIRect
{
	private Color m_color = Color.white;

	public int depth;
	public int width = 100;
	public int height = 100;

	public Color color
	{
		get { return m_color; }
		set { m_color = value; }
	}

	public override float alpha
	{
		get { return m_color.a; }
		set { m_color.a = value; }
	}

	/// Rounds the position and resets the scale to one, as NGUI does.
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
		Vector3 scale = transform.localScale;
		transform.localScale = new Vector3(Mathf.Sign(scale.x), Mathf.Sign(scale.y), 1f);
	}

	/// Anchors all four sides to the target: the widget takes its place and size plus the offsets.
	public void SetAnchor(GameObject go, int nLeft, int nBottom, int nRight, int nTop)
	{
		if (go == null)
			return;
		UIWidget target = null;
		foreach (UIWidget w in go.GetComponents<UIWidget>())
		{
			target = w;
			break;
		}
		int nWidth = target != null ? target.width : width;
		int nHeight = target != null ? target.height : height;
		width = nWidth + nRight - nLeft;
		height = nHeight + nTop - nBottom;
		transform.position = go.transform.position + new Vector3((nLeft + nRight) * 0.5f, (nBottom + nTop) * 0.5f, 0f);
	}
}

public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Shadow,
		Outline,
	}

	public string text = "";
	public Effect effectStyle;
	public Color effectColor = Color.black;
	public Vector2 effectDistance = Vector2.one;
	public int fontSize = 16;
	public bool multiLine = true;
	public int maxLineCount;
}

public class UISprite : UIWidget
{
	public enum Type
	{
		Simple,
		Sliced,
		Tiled,
		Filled,
	}

	private float m_fFillAmount = 1f;

	public UIAtlas atlas;
	public string spriteName;
	public Type type;
	public bool invert;

	public float fillAmount
	{
		get { return m_fFillAmount; }
		set { m_fFillAmount = Mathf.Clamp01(value); }
	}
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

/// A sprite sheet; its art is not loaded.
public class UIAtlas : MonoBehaviour
{
}
