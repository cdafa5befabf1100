using System.Collections.Generic;

namespace GameAvatar
{
    /// <summary>
    /// A place at goods that one character uses; the goods' wait place also keeps the queue of
    /// characters that booked the goods.
    /// </summary>
    [System.Serializable]
    public class UserPlace
    {
        public Goods goods;
        public Character user;
        public List<Character> bookList = new List<Character>();
    }
}
