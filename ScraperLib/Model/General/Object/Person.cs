namespace ScraperLib.Model.General.Object
{
    /// <summary>
    /// 刮削得到的人物
    /// </summary>
    public class Person
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string OhterName { get; set; }
        public string Intro { get; set; }
        public string Country { get; set; }
        public string Profession { get; set; }
        public string Birthday { get; set; }
        public string Sex { get; set; }
        public string TMDbId { get; set; }
        public string IMDbId { get; set; }
        /// <summary>星座</summary>
        public string Constellation { get; set; }
        public string PosterUrl { get; set; }
        public string Url { get; set; }
    }
}
