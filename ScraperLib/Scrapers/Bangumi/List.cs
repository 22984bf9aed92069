/*
 * Data shape for one subject entry with its names, summary, air date and weekday, plus a Rating
 * type holding a single float score.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace ScraperLib.Scrapers.Bangumi
{
    public class List
    {
        public int id { get; set; }
        public string url { get; set; }
        public Type type { get; set; }
        public string name { get; set; }
        public string name_cn { get; set; }
        public string summary { get; set; }
        public string air_date { get; set; }
        public int air_weekday { get; set; }

        public Images images { get; set; }
    }

    public class Rating
    {
        public float score { get; set; }
    }
}
