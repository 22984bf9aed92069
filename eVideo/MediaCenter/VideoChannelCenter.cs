/*
 * Builds, loads and saves the video channels: a fixed set of built-in channels named in
 * ChannelDefault, plus any number of user-made custom channels. Each channel is stored as a JSON
 * file written with Newtonsoft.Json. GetAllChannelList drives the read path. It asks
 * GetChanenlDefaultList to resolve each built-in name through GetOrCreateChannel, which prefers a
 * saved file and otherwise falls back to hard-coded settings, and then appends every custom
 * channel found by GetChanenlCostomList. SaveChannel and DeleteCostomChannel write to the same
 * per-name paths the loaders read, so a channel's name is also its file key. The load, save and
 * delete methods catch file and parse errors themselves, either dropping them so defaults stand in
 * or showing a HandyControl error box.
 */
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Data.Model;
using HandyControl.Controls;
using Newtonsoft.Json;

namespace eVideo.MediaCenter
{
    public static class VideoChannelCenter
    {
        /// <summary>
        /// 设置影片频道
        /// </summary>
        internal const string ChannelDefault = "全部影片/电影/剧集/最爱/纪录/体育/学习/少儿/综艺/搞笑/动漫/3D专区/4K专区/私密";
        /// <summary>
        /// Returns the built-in channels in ChannelDefault order, followed by the custom channels.
        /// loadFile affects only the built-ins, because GetChanenlCostomList always reads from
        /// disk. Nothing removes duplicates, so a custom channel that shares a built-in's name
        /// appears twice.
        /// </summary>
        internal static List<VideoChannel> GetAllChannelList(bool loadFile)
        {
            List<VideoChannel> list = GetChanenlDefaultList(loadFile);
            list.AddRange(GetChanenlCostomList());
            return list;
        }

        /// <summary>
        /// Resolves one built-in channel by name. If loadFile is true and a saved file exists, the
        /// deserialized file is returned as-is, and the name inside it is not checked. A name that
        /// matches no case yields null, which GetChanenlDefaultList filters out.
        /// </summary>
        internal static VideoChannel GetOrCreateChannel(bool loadFile, string ChannelName)
        {
            VideoChannel channel = null;
            string srcPath = AppPathInfo.GetVideoChannelPath(ChannelName);
            if (loadFile && File.Exists(srcPath))
            {
                // If reading or parsing throws, the error is dropped and the hard-coded defaults
                // below are built instead. This replaces a corrupt saved channel for this call
                // only; the file itself is not rewritten.
                try
                {
                    return LoadChannel(srcPath);
                }
                catch (Exception) { }
            }

            // keys starts as the channel name and only the keyword channels replace it. 4K专区 and
            // 私密 keep it, so their ChannelMainKeyt equals their own name, while the first four
            // cases store an empty key instead.
            string keys = ChannelName;
            switch (ChannelName)
            {
                // The first four cases select by ChannelLoadType rather than by keywords. They
                // leave ChannelMainKeyt empty, set CanDelete and CanChangeLoadType false, and
                // 全部影片, 电影 and 剧集 also set CanHide false.
                case "全部影片":
                    // Type, Region, Language and Writer are slash-separated option lists in the
                    // same form as ChannelDefault; most cases share the same Type, Region and
                    // Language lists and differ mainly in the IsShow flags.
                    channel = new VideoChannel
                    {
                        IsChecked = false,
                        IsPrivate = false,
                        CanDelete = false,
                        IsVisible = true,
                        CanHide = false,
                        CanChangeLoadType = false,
                        ChannelLoadType = VideoChannelLoadType.All,
                        Name = ChannelName,
                        ChannelMainKeyt = "",
                        Intro = "该频道加载" + ChannelName,
                        IconFont = "\uE61D",
                        Type = "剧情/动作/喜剧/奇幻/动画/冒险/科幻/恐怖/犯罪/悬疑/爱情/惊悚/纪录/历史/战争/古装/武侠/情色/灾难/传记/短片/家庭/音乐/西部",
                        Region = "中国/美国/日本/香港/英国/法国/韩国/意大利/台湾/加拿大/印度/俄罗斯/德国/泰国",
                        IsShowRegion = true,
                        Writer = "",
                        Year = GlobalConstValue.VideoYearDefault,
                        Language = "普通话/粤语/英语/日语/韩语/法语/意大利语/德语/俄罗斯语/印度语",
                        IsShowLanguage = false,
                        IsShowYear = false,
                        IsShowWriter = false,
                        IsShowAge = false,
                        IsShowRating = true,
                        IsShowVideoGrade = true,
                    };
                    break;
                // Same lists as 全部影片 but limited to ChannelLoadType.OnlyMovie; unlike 全部影片, it
                // sets IsShowRating false.
                case "电影":
                    channel = new VideoChannel
                    {
                        IsChecked = false,
                        CanDelete = false,
                        IsPrivate = false,
                        IsVisible = true,
                        CanHide = false,
                        CanChangeLoadType = false,
                        ChannelLoadType = VideoChannelLoadType.OnlyMovie,
                        Name = ChannelName,
                        ChannelMainKeyt = "",
                        Intro = ChannelName + "频道加载所有非剧集影片",
                        IconFont = "\uE6EE",
                        Type = "剧情/动作/喜剧/奇幻/动画/冒险/科幻/恐怖/犯罪/悬疑/爱情/惊悚/纪录/历史/战争/古装/武侠/情色/灾难/传记/短片/家庭/音乐/西部",
                        Region = "中国/美国/日本/香港/英国/法国/韩国/意大利/台湾/加拿大/印度/俄罗斯/德国/泰国",
                        Year = GlobalConstValue.VideoYearDefault,
                        Language = "普通话/粤语/英语/日语/韩语/法语/意大利语/德语/俄罗斯语/印度语",
                        IsShowLanguage = false,
                        IsShowYear = false,
                        IsShowRegion = true,
                        Writer = "",
                        IsShowWriter = false,
                        IsShowAge = false,
                        IsShowRating = false,
                        IsShowVideoGrade = true,
                    };
                    break;
                // The OnlyTV counterpart of 电影, which also turns IsShowVideoGrade off.
                case "剧集":
                    channel = new VideoChannel
                    {
                        IsChecked = false,
                        CanDelete = false,
                        IsPrivate = false,
                        IsVisible = true,
                        CanHide = false,
                        CanChangeLoadType = false,
                        ChannelLoadType = VideoChannelLoadType.OnlyTV,
                        Name = ChannelName,
                        ChannelMainKeyt = "",
                        Intro = ChannelName + "频道仅加载剧集类型的影片",
                        IconFont = "\uE6BC",
                        Type = "剧情/动作/喜剧/奇幻/动画/冒险/科幻/恐怖/犯罪/悬疑/爱情/惊悚/纪录/历史/战争/古装/武侠/情色/灾难/传记/短片/家庭/音乐/西部",
                        Region = "中国/美国/日本/香港/英国/法国/韩国/意大利/台湾/加拿大/印度/俄罗斯/德国/泰国",
                        Year = GlobalConstValue.VideoYearDefault,
                        Language = "普通话/粤语/英语/日语/韩语/法语/意大利语/德语/俄罗斯语/印度语",
                        IsShowLanguage = false,
                        IsShowYear = false,
                        IsShowRegion = true,
                        Writer = "",
                        IsShowWriter = false,
                        IsShowAge = false,
                        IsShowRating = false,
                        IsShowVideoGrade = false,
                    };
                    break;
                // 最爱 keeps the All load type and narrows through the IsOnlyLove flag instead;
                // unlike the three cases before it, it sets CanHide true.
                case "最爱":
                    channel = new VideoChannel
                    {
                        IsChecked = false,
                        IsPrivate = false,
                        IsOnlyLove = true,
                        CanDelete = false,
                        IsVisible = true,
                        CanHide = true,
                        CanChangeLoadType = false,
                        ChannelLoadType = VideoChannelLoadType.All,
                        Name = ChannelName,
                        ChannelMainKeyt = "",
                        Intro = ChannelName + "频道仅加载设置为最爱的影片",
                        IconFont = "\uE676",
                        Type = "剧情/动作/喜剧/奇幻/动画/冒险/科幻/恐怖/犯罪/悬疑/爱情/惊悚/纪录/历史/战争/古装/武侠/情色/灾难/传记/短片/家庭/音乐/西部",
                        Region = "中国/美国/日本/香港/英国/法国/韩国/意大利/台湾/加拿大/印度/俄罗斯/德国/泰国",
                        IsShowRegion = true,
                        Writer = "",
                        Year = GlobalConstValue.VideoYearDefault,
                        Language = "普通话/粤语/英语/日语/韩语/法语/意大利语/德语/俄罗斯语/印度语",
                        IsShowLanguage = false,
                        IsShowYear = false,
                        IsShowWriter = false,
                        IsShowAge = false,
                        IsShowRating = true,
                        IsShowVideoGrade = true,
                    };
                    break;
                // From here on, each keyword channel sets keys to a slash-separated keyword list,
                // stores it in ChannelMainKeyt and quotes it into Intro, so the two always show
                // the same list. For example, Intro here reads 纪录频道加载类型包含"纪录/记录"的影片. None of these
                // cases set ChannelLoadType, and all of them allow hiding and load-type changes.
                case "纪录":
                    keys = "纪录/记录";
                    channel = new VideoChannel
                    {
                        IsChecked = false,
                        CanDelete = false,
                        IsPrivate = false,
                        IsVisible = true,
                        CanHide = true,
                        CanChangeLoadType = true,
                        Name = ChannelName,
                        ChannelMainKeyt = keys,
                        Intro = ChannelName + "频道加载类型包含\"" + keys + "\"的影片",
                        IconFont = "\uE8C1",
                        Type = "自然/美食/社会/人文/历史/军事/科技/财经/探险/罪案/竞技/旅游/生存",
                        Region = "中国/美国/日本/香港/英国/法国/韩国/意大利/台湾/加拿大/印度/俄罗斯/德国/泰国",
                        Year = GlobalConstValue.VideoYearDefault,
                        Language = "普通话/粤语/英语/日语/韩语/法语/意大利语/德语/俄罗斯语/印度语",
                        IsShowLanguage = false,
                        IsShowYear = false,
                        IsShowRegion = false,
                        Writer = "BBC/国家地理/HBO/NHK/历史频道/ITV/探索频道/ZDF/ARTE",
                        IsShowWriter = true,
                        IsShowAge = false,
                        IsShowRating = false,
                        IsShowVideoGrade = false,
                    };
                    break;
                // 体育 follows the same keyword pattern with four keys and, like 纪录, turns
                // IsShowWriter on for its Writer list.
                case "体育":
                    keys = "体育/运动/竞技/田径";
                    channel = new VideoChannel
                    {
                        IsChecked = false,
                        CanDelete = false,
                        IsPrivate = false,
                        IsVisible = true,
                        CanHide = true,
                        CanChangeLoadType = true,
                        Name = ChannelName,
                        ChannelMainKeyt = keys,
                        Intro = ChannelName + "频道加载类型包含\"" + keys + "\"的影片",
                        IconFont = "\uE65F",
                        Type = "篮球/足球/搏击/格斗/极限/电竞/乒乓球/网球",
                        Region = "中国/美国/日本/香港/英国/法国/韩国/意大利/台湾/加拿大/印度/俄罗斯/德国/泰国",
                        Year = GlobalConstValue.VideoYearDefault,
                        Language = "普通话/粤语/英语/日语/韩语/法语/意大利语/德语/俄罗斯语/印度语",
                        IsShowLanguage = false,
                        IsShowYear = false,
                        IsShowRegion = true,
                        Writer = "体育频道/NBA/CBA/奥运会/冬奥会/亚运会",
                        IsShowWriter = true,
                        IsShowAge = false,
                        IsShowRating = false,
                        IsShowVideoGrade = false,
                    };
                    break;
                // 学习 carries the longest keyword list and is one of two channels, together with
                // 少儿, that set IsShowLanguage true.
                case "学习":
                    keys = "学习/教育/知识/教学/课题/课程/教程/培训/教师/小学/初中/高中/大学/英语/语文/数学/化学/物理";
                    channel = new VideoChannel
                    {
                        IsChecked = false,
                        CanDelete = false,
                        IsPrivate = false,
                        IsVisible = true,
                        CanHide = true,
                        CanChangeLoadType = true,
                        Name = ChannelName,
                        ChannelMainKeyt = keys,
                        Intro = ChannelName + "频道加载类型包含\"" + keys + "\"的影片",
                        IconFont = "\uE6B8",
                        Type = "编程/Java/C#/英语/教程/Python/语言学习/考试技巧/网红教师",
                        Region = "中国/美国/日本/香港/英国/法国/韩国/意大利/台湾/加拿大/印度/俄罗斯/德国/泰国",
                        Year = GlobalConstValue.VideoYearDefault,
                        Language = "普通话/粤语/英语/日语/韩语/法语/意大利语/德语/俄罗斯语/印度语",
                        IsShowLanguage = true,
                        IsShowYear = false,
                        IsShowRegion = false,
                        Writer = "幼儿园/小学/初中/高中/大学/培训",
                        IsShowWriter = false,
                        IsShowAge = false,
                        IsShowRating = false,
                        IsShowVideoGrade = false,
                    };
                    break;
                // 少儿 is the only channel created with IsShowAge true.
                case "少儿":
                    keys = "少儿/儿童/幼儿/儿歌/早教/益智";
                    channel = new VideoChannel
                    {
                        IsChecked = false,
                        CanDelete = false,
                        IsPrivate = false,
                        IsVisible = true,
                        CanHide = true,
                        CanChangeLoadType = true,
                        Name = ChannelName,
                        ChannelMainKeyt = keys,
                        Intro = ChannelName + "频道加载类型包含\"" + keys + "\"的影片",
                        IconFont = "\uE62B",
                        Type = "儿歌/益智/绘画/手工/玩具/英语/早教/数学/国学/合家欢/冒险/交通工具/魔幻/动物/真人/探索",
                        Region = "中国/美国/日本/香港/英国/法国/韩国/意大利/台湾/加拿大/印度/俄罗斯/德国/泰国",
                        Year = GlobalConstValue.VideoYearDefault,
                        Language = "普通话/粤语/英语/日语/韩语/法语/意大利语/德语/俄罗斯语/印度语",
                        IsShowLanguage = true,
                        IsShowYear = false,
                        IsShowRegion = true,
                        Writer = "",
                        IsShowWriter = false,
                        IsShowAge = true,
                        IsShowRating = false,
                        IsShowVideoGrade = false,
                    };
                    break;
                // 综艺 and 搞笑 both list 脱口秀 among their keys, so the same keyword appears in two
                // channels.
                case "综艺":
                    keys = "综艺/脱口秀/真人秀/表演/演唱/访谈/职场/晚会/资讯";
                    channel = new VideoChannel
                    {
                        IsChecked = false,
                        CanDelete = false,
                        IsPrivate = false,
                        IsVisible = true,
                        CanHide = true,
                        CanChangeLoadType = true,
                        Name = ChannelName,
                        ChannelMainKeyt = keys,
                        Intro = ChannelName + "频道加载类型包含\"" + keys + "\"的影片",
                        IconFont = "\uE615",
                        Type = "游戏/音乐/养成/情感/喜剧/脱口秀/表演/体验/亲子/文化/没事/职场/体育/潮流/访谈/生活/萌宠/资讯/晚会",
                        Region = "中国/美国/日本/香港/英国/法国/韩国/意大利/台湾/加拿大/印度/俄罗斯/德国/泰国",
                        Year = GlobalConstValue.VideoYearDefault,
                        Language = "普通话/粤语/英语/日语/韩语/法语/意大利语/德语/俄罗斯语/印度语",
                        IsShowLanguage = false,
                        IsShowYear = false,
                        IsShowRegion = true,
                        Writer = "",
                        IsShowWriter = false,
                        IsShowAge = false,
                        IsShowRating = false,
                        IsShowVideoGrade = false,
                    };
                    break;
                case "搞笑":
                    keys = "搞笑/相声/小品/脱口秀/二人转";
                    channel = new VideoChannel
                    {
                        IsChecked = false,
                        CanDelete = false,
                        IsPrivate = false,
                        IsVisible = true,
                        CanHide = true,
                        CanChangeLoadType = true,
                        Name = ChannelName,
                        ChannelMainKeyt = keys,
                        Intro = ChannelName + "频道加载类型包含\"" + keys + "\"的影片",
                        IconFont = "\uE600",
                        Type = "雷人糗事/整蛊/恶搞/鬼畜/萌宝/萌宠/相声/小品/脱口秀/二人转",
                        Region = "中国/美国/日本/香港/英国/法国/韩国/意大利/台湾/加拿大/印度/俄罗斯/德国/泰国",
                        Year = GlobalConstValue.VideoYearDefault,
                        Language = "普通话/粤语/英语/日语/韩语/法语/意大利语/德语/俄罗斯语/印度语",
                        IsShowLanguage = false,
                        IsShowYear = false,
                        IsShowRegion = true,
                        Writer = "",
                        IsShowWriter = false,
                        IsShowAge = false,
                        IsShowRating = false,
                        IsShowVideoGrade = false,
                    };
                    break;
                // ChannelDefault does not list 游戏, so GetChanenlDefaultList never builds this
                // case; it is reached only when GetOrCreateChannel receives that exact name.
                case "游戏":
                    keys = "游戏/电竞/电子竞技";
                    channel = new VideoChannel
                    {
                        IsChecked = false,
                        CanDelete = false,
                        IsPrivate = false,
                        IsVisible = true,
                        CanHide = true,
                        CanChangeLoadType = true,
                        Name = ChannelName,
                        ChannelMainKeyt = keys,
                        Intro = ChannelName + "频道加载类型包含\"" + keys + "\"的影片",
                        IconFont = "\uE6CF",
                        Type = "VR游戏/网络游戏/单机游戏/攻略/集锦/电竞/cosplay/游戏周边",
                        Region = "中国/美国/日本/香港/英国/法国/韩国/意大利/台湾/加拿大/印度/俄罗斯/德国/泰国",
                        IsShowRegion = false,
                        Year = GlobalConstValue.VideoYearDefault,
                        Language = "普通话/粤语/英语/日语/韩语/法语/意大利语/德语/俄罗斯语/印度语",
                        IsShowLanguage = false,
                        IsShowYear = false,
                        Writer = "英雄联盟/DOTA2/主播真会玩/PPD",
                        IsShowWriter = false,
                        IsShowAge = false,
                        IsShowRating = false,
                        IsShowVideoGrade = false,
                    };
                    break;
                // 动漫 narrows Region to four entries instead of the shared fourteen-place list.
                case "动漫":
                    keys = "动漫/动画/国漫/日漫/漫画";
                    channel = new VideoChannel
                    {
                        IsChecked = false,
                        CanDelete = false,
                        IsPrivate = false,
                        IsVisible = true,
                        CanHide = true,
                        CanChangeLoadType = true,
                        Name = ChannelName,
                        ChannelMainKeyt = keys,
                        Intro = ChannelName + "频道加载类型包含\"" + keys + "\"的影片",
                        IconFont = "\uE61F",
                        Type = "冒险/战斗/搞笑/经典/科幻/玄幻/魔幻/武侠/竞技/恋爱/推理/治愈/热血/青春/校园/恋爱",
                        Region = "中国/日本/韩国/美国",
                        IsShowRegion = true,
                        Year = GlobalConstValue.VideoYearDefault,
                        Language = "普通话/粤语/英语/日语/韩语/法语/意大利语/德语/俄罗斯语/印度语",
                        IsShowLanguage = false,
                        IsShowYear = false,
                        Writer = "",
                        IsShowWriter = false,
                        IsShowAge = false,
                        IsShowRating = false,
                        IsShowVideoGrade = true,
                    };
                    break;
                // 3D专区 and 4K专区 are the only built-ins created with IsVisible false, so they start
                // hidden unless a saved file says otherwise.
                case "3D专区":
                    keys = "3D/VR";
                    channel = new VideoChannel
                    {
                        IsChecked = false,
                        CanDelete = false,
                        IsPrivate = false,
                        IsVisible = false,
                        CanHide = true,
                        CanChangeLoadType = true,
                        Name = ChannelName,
                        ChannelMainKeyt = keys,
                        Intro = ChannelName + "频道加载类型包含\"" + keys + "\"的影片",
                        IconFont = "\uE8AB",
                        Type = "剧情/动作/喜剧/奇幻/动画/冒险/科幻/恐怖/犯罪/悬疑/爱情/惊悚/纪录/历史/战争/古装/武侠/情色/灾难/传记/短片/家庭/音乐/西部",
                        Region = "中国/美国/日本/香港/英国/法国/韩国/意大利/台湾/加拿大/印度/俄罗斯/德国/泰国",
                        IsShowRegion = true,
                        Year = GlobalConstValue.VideoYearDefault,
                        Language = "普通话/粤语/英语/日语/韩语/法语/意大利语/德语/俄罗斯语/印度语",
                        IsShowLanguage = false,
                        IsShowYear = false,
                        Writer = "",
                        IsShowWriter = false,
                        IsShowAge = false,
                        IsShowRating = false,
                        IsShowVideoGrade = false,
                    };
                    break;
                // 4K专区 does not reassign keys, so its ChannelMainKeyt becomes 4K专区 itself; its
                // Intro describes a resolution filter rather than a keyword match.
                case "4K专区":
                    channel = new VideoChannel
                    {
                        IsChecked = false,
                        CanDelete = false,
                        IsVisible = false,
                        IsPrivate = false,
                        CanHide = true,
                        CanChangeLoadType = true,
                        Name = ChannelName,
                        ChannelMainKeyt = keys,
                        Intro = ChannelName + "频道加载影片分辨率大于1980P的电影",
                        IconFont = "\uE7FD",
                        Type = "剧情/动作/喜剧/奇幻/动画/冒险/科幻/恐怖/犯罪/悬疑/爱情/惊悚/纪录/历史/战争/古装/武侠/情色/灾难/传记/短片/家庭/音乐/西部",
                        Region = "中国/美国/日本/香港/英国/法国/韩国/意大利/台湾/加拿大/印度/俄罗斯/德国/泰国",
                        Year = GlobalConstValue.VideoYearDefault,
                        Language = "普通话/粤语/英语/日语/韩语/法语/意大利语/德语/俄罗斯语/印度语",
                        IsShowLanguage = false,
                        IsShowYear = false,
                        IsShowRegion = true,
                        Writer = "",
                        IsShowWriter = false,
                        IsShowAge = false,
                        IsShowRating = false,
                        IsShowVideoGrade = false,
                    };
                    break;
                // 私密 is the only built-in with IsPrivate and IsOnlyPrivate set, and, like 4K专区, it
                // stores its own name as ChannelMainKeyt.
                case "私密":
                    channel = new VideoChannel
                    {
                        IsChecked = false,
                        CanDelete = false,
                        IsVisible = true,
                        IsPrivate = true,
                        IsOnlyPrivate = true,
                        CanHide = true,
                        CanChangeLoadType = true,
                        Name = ChannelName,
                        ChannelMainKeyt = keys,
                        Intro = ChannelName + "频道加载设置为私密的影片",
                        IconFont = "\uE704",
                        Type = "剧情/动作/喜剧/奇幻/动画/冒险/科幻/恐怖/犯罪/悬疑/爱情/惊悚/纪录/历史/战争/古装/武侠/情色/灾难/传记/短片/家庭/音乐/西部",
                        Region = "中国/美国/日本/香港/英国/法国/韩国/意大利/台湾/加拿大/印度/俄罗斯/德国/泰国",
                        Year = GlobalConstValue.VideoYearDefault,
                        Language = "普通话/粤语/英语/日语/韩语/法语/意大利语/德语/俄罗斯语/印度语",
                        IsShowLanguage = false,
                        IsShowYear = false,
                        IsShowRegion = true,
                        Writer = "IPX/xx2/xx3/xx4/xx5",
                        IsShowWriter = true,
                        IsShowAge = false,
                        IsShowRating = false,
                        IsShowVideoGrade = false,
                    };
                    break;
            }
            // Null here means ChannelName matched no case and no saved file was returned above.
            return channel;
        }

        /// <summary>
        /// Splits ChannelDefault on '/' and resolves each name in turn, so the list keeps
        /// ChannelDefault's order and skips any name that resolves to null.
        /// </summary>
        internal static List<VideoChannel> GetChanenlDefaultList(bool loadFile)
        {
            List<VideoChannel> list = new List<VideoChannel>();
            string[] defaultChannelArray = ChannelDefault.Split('/');
            foreach (var item in defaultChannelArray)
            {
                // GetOrCreateChannel is declared non-nullable but returns null for unmatched
                // names, hence the nullable local and the check.
                VideoChannel? gridViewItem = GetOrCreateChannel(loadFile, item);
                if (gridViewItem != null)
                {
                    // Forced to false on every entry because a channel read from a saved file may
                    // have been saved with IsChecked true.
                    gridViewItem.IsChecked = false;
                    list.Add(gridViewItem);
                }
            }
            return list;
        }


        /// <summary>
        /// Loads a saved custom channel by name or, failing that, returns a fresh template marked
        /// IsCostomChannel and IsNewChannel. The template's Name is always 自定义频道 whatever
        /// ChannelName is; ChannelName only picks the file path. Unlike the built-ins, the template
        /// can be deleted. SaveChannel later clears IsNewChannel and rebuilds Intro from the keys.
        /// </summary>
        internal static VideoChannel GetOrCreateCostomDefaultChannel(bool loadFile, string ChannelName = "")
        {
            string srcPath = AppPathInfo.GetVideoChannelCostomPath(ChannelName);
            if (loadFile && File.Exists(srcPath))
            {
                // On a read or parse failure, execution falls through to the template below, so a
                // corrupt custom file comes back as a new 自定义频道 rather than an error.
                try
                {
                    return LoadChannel(srcPath);
                }
                catch (Exception) { }
            }
            // Uses the same Type, Region and Language lists and IsShow flags as 全部影片, but sets no
            // Intro and no ChannelLoadType.
            return new VideoChannel
            {
                IsChecked = false,
                IsCostomChannel = true,
                IsVisible = true,
                IsNewChannel = true,
                IsPrivate = false,
                CanDelete = true,
                CanHide = true,
                CanChangeLoadType = true,
                Name = "自定义频道",
                ChannelMainKeyt = "",
                IconFont = "\uE660",
                Type = "剧情/动作/喜剧/奇幻/动画/冒险/科幻/恐怖/犯罪/悬疑/爱情/惊悚/纪录/历史/战争/古装/武侠/情色/灾难/传记/短片/家庭/音乐/西部",
                Region = "中国/美国/日本/香港/英国/法国/韩国/意大利/台湾/加拿大/印度/俄罗斯/德国/泰国",
                IsShowRegion = true,
                Writer = "",
                Year = GlobalConstValue.VideoYearDefault,
                Language = "普通话/粤语/英语/日语/韩语/法语/意大利语/德语/俄罗斯语/印度语",
                IsShowLanguage = false,
                IsShowYear = false,
                IsShowWriter = false,
                IsShowAge = false,
                IsShowRating = true,
                IsShowVideoGrade = true,
            };
        }
        /// <summary>
        /// Reads every *.json file in the custom folder as a channel. The order is whatever
        /// Directory.GetFiles returns, which .NET does not guarantee to be sorted.
        /// </summary>
        internal static List<VideoChannel> GetChanenlCostomList()
        {
            List<VideoChannel> list = new List<VideoChannel>();
            try
            {
                foreach (string item in Directory.GetFiles(AppPathInfo.VideoChannelCostomFolder, "*.json"))
                {
                    // A file that fails to read or parse is skipped without notice, so one bad
                    // file does not hide the rest.
                    try
                    {
                        list.Add(LoadChannel(item));
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception ex)
            {
                HandyControl.Controls.MessageBox.Error(ex.Message.ToString(), null);
            }
            return list;
        }
        /// <summary>
        /// Counts *.json files directly without parsing them, so files that GetChanenlCostomList
        /// would skip are still counted. It has no try block, so a folder error propagates to the
        /// caller.
        /// </summary>
        internal static int GetChannelCostomCount()
        {
            return Directory.GetFiles(AppPathInfo.VideoChannelCostomFolder, "*.json").Length;
        }

        /// <summary>
        /// Reads the whole file and deserializes it, and any IO or JSON exception propagates; the
        /// three loaders in this class each catch it. The ! only silences the nullable warning and
        /// does not check the result.
        /// </summary>
        internal static VideoChannel LoadChannel(string jsonPath)
        {
            string json = System.IO.File.ReadAllText(jsonPath);
            return JsonConvert.DeserializeObject<VideoChannel>(json)!;
        }

        /// <summary>
        /// Writes a channel to the path derived from its trimmed name. The passed object is changed
        /// first (Name trimmed, IsNewChannel cleared and, for custom channels, Intro rebuilt), so
        /// those changes stay on it even if the write fails. Any exception is shown in an error box
        /// rather than thrown.
        /// </summary>
        internal static void SaveChannel(VideoChannel channel, string oldName)
        {
            try
            {
                channel.Name = channel.Name.Trim();
                channel.IsNewChannel = false;
                if (channel.IsCostomChannel)
                {
                    // A custom Intro always restates the current keys: keys 科幻/太空 give 该频道加载类型包含
                    // 科幻/太空 的影片. Built-in Intros are left untouched.
                    channel.Intro = $"该频道加载类型包含 {channel.ChannelMainKeyt} 的影片";
                    // The new file is written before the old one is deleted, so a failed write
                    // leaves the previous file in place. If the delete then fails, both files
                    // remain and GetChanenlCostomList loads both.
                    System.IO.File.WriteAllText(AppPathInfo.GetVideoChannelCostomPath(channel.Name), JsonConvert.SerializeObject(channel));
                    // A rename is detected by comparing trimmed names, so a change only in
                    // surrounding spaces deletes nothing.
                    if (oldName.Trim() != channel.Name.Trim())
                    {
                        System.IO.File.Delete(AppPathInfo.GetVideoChannelCostomPath(oldName));
                    }
                }
                else
                {
                    // Built-in channels are written, keyed by name, to the path GetOrCreateChannel
                    // checks when loadFile is true.
                    System.IO.File.WriteAllText(AppPathInfo.GetVideoChannelPath(channel.Name), JsonConvert.SerializeObject(channel));
                }
            }
            catch (Exception ex)
            {
                HandyControl.Controls.MessageBox.Error(ex.Message.ToString(), null);
            }
        }


        /// <summary>
        /// Removes a custom channel's file by trimmed name. File.Delete does not throw when the
        /// file is absent, so deleting an already removed channel is silent. Other errors, such as
        /// a locked file, are shown in an error box.
        /// </summary>
        internal static void DeleteCostomChannel(string channelName)
        {
            try
            {
                channelName = channelName.Trim();
                System.IO.File.Delete(AppPathInfo.GetVideoChannelCostomPath(channelName));
            }
            catch (Exception ex)
            {
                HandyControl.Controls.MessageBox.Error(ex.Message.ToString(), null);
            }
        }
    }
}
