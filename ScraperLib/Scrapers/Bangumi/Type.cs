namespace ScraperLib.Scrapers.Bangumi
{
    /// <summary>
    /// Bangumi 条目类型
    /// </summary>
    public enum Type
    {
        /// <summary>书籍</summary>
        Book = 1,
        /// <summary>动画</summary>
        Anime = 2,
        /// <summary>音乐</summary>
        Music = 3,
        /// <summary>游戏</summary>
        Game = 4,
        /// <summary>三次元</summary>
        Real = 6,
    }
}
