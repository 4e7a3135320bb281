/// <summary>
/// Integer constants for chat channel kinds: world is 1, guild is 2.
/// </summary>
public static  class ChatChannelType
    {
        public const int kType_World = 1;
        public const int kType_Guild = 2;
    }
