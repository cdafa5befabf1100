namespace GameAvatar
{
    /// <summary>
    /// The staffed place of goods such as a shop counter: only userId may take from it, and shop or
    /// borrow actions need someone in userPlace unless the goods are unmanned.
    /// </summary>
    [System.Serializable]
    public class SpecialPlace
    {
        public int userId;
        public bool unmanned = true;
        public UserPlace userPlace = new UserPlace();
    }
}
