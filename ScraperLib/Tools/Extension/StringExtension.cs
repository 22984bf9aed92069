/*
 * Extension helpers for cleaning scraped text and for exception messages. They strip HTML to plain
 * text, split free-form lists on common separators into one "/"-joined string, test for Han
 * characters, and map traditional to simplified characters one character at a time. The conversion
 * uses a lookup dictionary built once from a constant string of character pairs. GetAllMessages
 * flattens an exception tree into one message per line.
 */
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace ScraperLib.Tools.Extension
{
    /// <summary>
    /// 字符串扩展
    /// </summary>
    public static class StringExtension
    {
        /// <summary>
        /// Matches &lt;br&gt;, &lt;br/&gt; and &lt;br /&gt; in any letter case, so each line break
        /// can become a newline before other tags are dropped.
        /// </summary>
        private static readonly Regex HtmlBreak = new(@"<br\s*/?>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// Matches any tag from "&lt;" to the next "&gt;", attributes included.
        /// </summary>
        private static readonly Regex HtmlTag = new(@"<[^>]*>", RegexOptions.Compiled);
        /// <summary>
        /// Includes full-width comma, enumeration comma and full-width semicolon, so
        /// Chinese-punctuated lists split the same way as ASCII ones.
        /// </summary>
        private static readonly char[] SplitSymbols = ['\r', '\n', '/', '\\', ',', '，', '、', ';', '；', '|'];

        /// <summary>
        /// 为 null、空或只有空白
        /// </summary>
        public static bool IsNothing(this string? value) => string.IsNullOrWhiteSpace(value);

        /// <summary>
        /// 去掉 HTML 标签（换行标签换成换行）并还原字符实体
        /// </summary>
        public static string RemoveHtmlTag(this string? value)
        {
            // Null and empty both return "", never null.
            if (string.IsNullOrEmpty(value))
            {
                return "";
            }
            // Breaks are replaced before the general tag strip; in the other order the <br> tags
            // would be removed with no newline and lines would run together. Example: "A<br/>B
            // &amp; C<b>" becomes "A\nB &amp; C" here.
            var text = HtmlTag.Replace(HtmlBreak.Replace(value, "\n"), "");
            // Entities are decoded after tags are removed, so an encoded "&lt;b&gt;" ends up as
            // literal "<b>" text and is kept. The example above finishes as "A\nB & C".
            return WebUtility.HtmlDecode(text).Trim();
        }

        /// <summary>
        /// 按常见分隔符（换行、逗号、顿号、分号、斜杠等）拆开，去空去重后以“/”连接
        /// </summary>
        public static string ToSplitArrayToString(this string? value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return "";
            }
            // TrimEntries plus RemoveEmptyEntries drops pieces that are only spaces, and Distinct
            // compares exact, case-sensitive strings. Example: "张三, 李四、张三" gives "张三/李四".
            return value.Split(SplitSymbols, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Distinct().ToStringJoin("/");
        }

        /// <summary>
        /// 以 <paramref name="separator"/> 连接非空的项
        /// </summary>
        public static string ToStringJoin(this IEnumerable<string?> values, string separator)
        {
            // A null sequence gives "". Null or whitespace-only items are skipped, but kept items
            // are not trimmed.
            return values == null ? "" : string.Join(separator, values.Where(i => !string.IsNullOrWhiteSpace(i)));
        }

        /// <summary>
        /// 是否为汉字（CJK 统一表意文字及其扩展 A、兼容表意文字）
        /// </summary>
        private static bool IsChineseChar(char c) =>
            c is >= '\u4E00' and <= '\u9FFF' or >= '\u3400' and <= '\u4DBF' or >= '\uF900' and <= '\uFAFF';

        /// <summary>
        /// 除空白与间隔号外全是汉字
        /// </summary>
        public static bool IsChinese(this string? value)
        {
            // Null, empty and whitespace-only strings are not Chinese, even though All would
            // return true for them.
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }
            // Whitespace and three middle-dot variants are allowed, so a transliterated foreign
            // name such as "李·小龙" passes, while any Latin letter or digit makes the result false.
            return value.All(c => char.IsWhiteSpace(c) || c is '·' or '•' or '・' || IsChineseChar(c));
        }

        /// <summary>
        /// 含有汉字
        /// </summary>
        public static bool IsHasChinese(this string? value) => value != null && value.Any(IsChineseChar);

        /// <summary>
        /// 繁体转简体（常用字表，表外字不变）
        /// </summary>
        public static string ToSimplifiedChinese(this string? value)
        {
            // Null becomes "" and empty is returned as is.
            if (string.IsNullOrEmpty(value))
            {
                return value ?? "";
            }
            // Capacity equals the input length because each input char produces exactly one output
            // char.
            var builder = new StringBuilder(value.Length);
            foreach (var c in value)
            {
                // Characters missing from the table, including all non-Han characters, are copied
                // unchanged.
                builder.Append(TraditionalToSimplified.TryGetValue(c, out var simplified) ? simplified : c);
            }
            return builder.ToString();
        }

        /// <summary>
        /// 常用繁体字与简体字，两两成对：繁简繁简……
        /// </summary>
        private const string TraditionalSimplifiedPairs =
            "萬万與与專专業业叢丛東东絲丝兩两嚴严喪丧個个豐丰臨临為为麗丽舉举義义烏乌樂乐喬乔習习鄉乡書书買买亂乱爭争於于虧亏雲云亞亚產产親亲億亿僅仅從从倉仓儀仪們们價价眾众優优會会傘伞偉伟傳传傷伤倫伦偽伪體体餘余俠侠侶侣偵侦側侧僑侨儉俭債债傾倾僕仆儲储" +
            "兒儿兌兑黨党蘭兰關关興兴養养獸兽岡冈冊册寫写軍军農农馮冯衝冲決决況况凍冻淨净涼凉減减凜凛幾几鳳凤憑凭凱凯擊击劃划劉刘則则剛刚創创刪删別别劑剂劍剑劇剧勸劝辦办務务動动勵励勁劲勞劳勢势勳勋區区醫医華华協协單单賣卖盧卢衛卫衞卫卻却廠厂廳厅曆历歷历" +
            "厲厉壓压厭厌縣县參参雙双發发髮发變变敘叙葉叶號号嘆叹籲吁後后嚇吓呂吕嗎吗聽听啟启吳吴員员週周鹹咸響响啞哑喚唤問问圍围園园圓圆國国圖图團团聖圣場场壞坏塊块堅坚壇坛墳坟執执報报塵尘壺壶壽寿夠够夢梦頭头誇夸奪夺奮奋獎奖婦妇媽妈嬌娇孫孙學学寧宁寶宝" +
            "實实寵宠審审憲宪寬宽賓宾對对尋寻導导將将爾尔嘗尝堯尧屍尸盡尽層层屆届屬属歲岁豈岂嶼屿島岛嶺岭崗岗峽峡嶄崭鞏巩幣币帥帅師师帳帐帶带幫帮幹干並并廣广莊庄慶庆廬庐庫库應应廟庙廢废開开異异棄弃張张彌弥彎弯彈弹強强歸归當当錄录彙汇匯汇徹彻徑径憶忆懷怀" +
            "態态憐怜總总戀恋惡恶惱恼悅悦懸悬驚惊懼惧慘惨慣惯憤愤願愿懶懒戰战戲戏戶户撲扑擴扩掃扫揚扬擾扰撫抚拋抛搶抢護护擔担擬拟擁拥擋挡擠挤揮挥損损換换據据擲掷攜携攝摄擺摆搖摇數数齊齐斬斩斷断時时曠旷暢畅暫暂曉晓暈晕曬晒術术樸朴機机殺杀雜杂權权條条來来" +
            "楊杨極极構构槍枪楓枫櫃柜棟栋欄栏樹树樣样橋桥檢检樓楼標标櫻樱歡欢歐欧殘残殼壳畢毕氣气漢汉湯汤溝沟沒没滬沪淚泪澤泽潔洁灑洒濃浓濤涛滅灭淺浅濟济渾浑漁渔溫温灣湾濕湿滿满滾滚漲涨漸渐瀟潇潛潜濱滨灘滩瀾澜災灾燈灯靈灵爐炉點点煉炼爛烂煩烦燒烧熱热煥焕" +
            "營营燦灿爺爷牆墙犧牺狀状猶犹獨独獄狱獅狮獵猎貓猫獻献瑪玛環环現现瓊琼電电畫画療疗瘋疯盞盏監监盤盘睜睁礦矿碼码磚砖礎础碩硕確确禮礼禍祸禪禅離离種种積积稱称穩稳窮穷竊窃競竞筆笔築筑簡简節节範范籌筹簽签籃篮類类糧粮糾纠紀纪約约紅红紋纹納纳紐纽純纯" +
            "紗纱紙纸級级紛纷紡纺線线練练組组細细終终絕绝統统給给經经綠绿維维綿绵緊紧緒绪緣缘編编緩缓縫缝織织繡绣繪绘繼继續续纏缠網网羅罗罰罚罷罢翹翘聞闻聯联聰聪聲声聳耸職职肅肃腸肠膚肤腫肿腦脑膽胆臉脸臘腊臟脏艦舰艱艰藝艺蘇苏蘋苹莖茎薦荐蕩荡藥药蓋盖蓮莲" +
            "獲获蕭萧薩萨蘿萝虛虚蟲虫蝦虾蠶蚕蠟蜡補补裝装褲裤襲袭見见觀观規规覺觉視视覽览觸触計计訂订認认討讨讓让訓训議议訊讯記记講讲許许論论設设訪访證证評评識识詞词譯译試试詩诗誠诚話话誕诞該该詳详語语誤误說说請请諸诸讀读課课誰谁調调談谈謀谋謎谜謝谢謠谣" +
            "謙谦謹谨譜谱貝贝貞贞負负財财貢贡貧贫貨货販贩貪贪貫贯責责貴贵貸贷費费貿贸賀贺資资賈贾賊贼賞赏賜赐賢贤賬账賭赌賴赖購购贈赠贊赞讚赞贏赢趙赵趕赶躍跃蹤踪車车軌轨軒轩軟软轉转輪轮輕轻載载輔辅輝辉煇辉輩辈輸输轟轰辭辞邊边遼辽達达遷迁過过邁迈運运還还" +
            "這这進进遠远違违連连遲迟適适選选遺遗鄧邓鄭郑鄰邻醬酱釀酿釋释裡里裏里鑒鉴針针釘钉鈴铃鉛铅銀银銅铜鋼钢錢钱錯错鍾钟鐘钟鍋锅鎖锁鎮镇鏡镜鐵铁鑄铸鑰钥長长門门閃闪閉闭閒闲間间閣阁閱阅闆板闖闯闊阔隊队陽阳陰阴陳陈陸陆險险隨随隱隐際际難难雞鸡雛雏靜静" +
            "韓韩頁页頂顶項项順顺須须預预頑顽頓顿頒颁領领頻频題题額额顏颜顧顾顯显風风飛飞飯饭飲饮餅饼館馆饑饥餓饿馬马馳驰駐驻駕驾駿骏騎骑騰腾驗验驅驱驢驴鬆松鬥斗鬧闹魚鱼鮮鲜鯨鲸鳥鸟鳴鸣鴻鸿鵬鹏鶴鹤鷹鹰麥麦黃黄齒齿龍龙龜龟嶽岳蔣蒋譚谭鄒邹閆闫龔龚龐庞聶聂" +
            "魯鲁淩凌塗涂駱骆藍蓝鮑鲍饒饶繆缪蘆芦婁娄竇窦閔闵鄔邬欒栾榮荣鄺邝荊荆諶谌藺蔺闞阚晉晋闕阙韋韦傑杰豔艳艷艳瑩莹穎颖樺桦銘铭瑋玮煒炜綸纶嫻娴嬋婵韻韵鈺钰鋒锋嶸嵘燁烨壯壮葦苇鶯莺鸞鸾嘯啸颯飒錦锦綺绮緹缇紹绍紜纭縈萦蘊蕴鷺鹭燾焘潤润瀅滢灝灏韜韬雋隽" +
            "嵐岚譽誉贇赟颺飏顥颢頤颐璣玑瓏珑璉琏璦瑷瑤瑶驊骅騏骐驥骥曄晔暉晖晝昼暘旸楨桢樞枢檜桧滌涤漣涟淵渊潁颍澗涧灤滦爍烁玨珏瑯琅簫箫綾绫繽缤纓缨蕓芸薈荟藹蔼詠咏諾诺謨谟賽赛鈞钧銳锐錚铮鍵键鐸铎隸隶霽霁靚靓頌颂頎颀騫骞鬱郁鳶鸢鸝鹂齡龄麼么隻只閩闽粵粤" +
            "臺台檯台颱台蒼苍製制複复復复麵面徵征醜丑鬍胡係系繫系準准愛爱鐳镭檔档嗚呜噴喷瀏浏鏈链筍笋燭烛鍊炼滷卤鹵卤攤摊騙骗駛驶嬰婴鏢镖鐲镯薑姜蔥葱礙碍癮瘾癢痒癱瘫譏讥訴诉詐诈詢询諒谅諮咨謊谎讒谗貶贬賄贿賠赔賦赋賺赚贖赎贓赃贍赡趨趋踐践蹌跄軀躯輛辆輯辑" +
            "轄辖辯辩邏逻郵邮醞酝鈔钞鉤钩銷销鋪铺鋤锄錘锤鍛锻鎊镑鏟铲鑑鉴閘闸闡阐陣阵陝陕隴陇雖虽霧雾韌韧顫颤飄飘飼饲飽饱餃饺餵喂饅馒驕骄驟骤髒脏魘魇鯉鲤鯊鲨鴉鸦鴨鸭鴿鸽鵝鹅鷗鸥黴霉鼴鼹齋斋齣出";

        /// <summary>
        /// BuildTable reads only the constant, so the order in which the static fields are
        /// initialized does not matter here.
        /// </summary>
        private static readonly Dictionary<char, char> TraditionalToSimplified = BuildTable();

        /// <summary>
        /// Even positions of the pair string are the traditional keys and each following position
        /// is the simplified value.
        /// </summary>
        private static Dictionary<char, char> BuildTable()
        {
            // Capacity is half the string length, one entry per pair.
            var table = new Dictionary<char, char>(TraditionalSimplifiedPairs.Length / 2);
            // The i + 1 < Length bound stops before a trailing unpaired character, so an odd
            // length cannot index past the end.
            for (var i = 0; i + 1 < TraditionalSimplifiedPairs.Length; i += 2)
            {
                // Uses the indexer rather than Add, so a repeated traditional key overwrites the
                // earlier pair instead of throwing.
                table[TraditionalSimplifiedPairs[i]] = TraditionalSimplifiedPairs[i + 1];
            }
            return table;
        }
    }

    /// <summary>
    /// 异常扩展
    /// </summary>
    public static class ExceptionExtension
    {
        /// <summary>
        /// 依次取出异常及其内部异常（含 AggregateException 的各项）的消息，去重后逐行连接
        /// </summary>
        public static string GetAllMessages(this Exception exception)
        {
            // Shared by the recursive local function below, which appends in depth-first order.
            var messages = new List<string>();
            Collect(exception);
            return string.Join(Environment.NewLine, messages);

            void Collect(Exception? ex)
            {
                switch (ex)
                {
                    // Ends the recursion at the bottom of an InnerException chain.
                    case null:
                        return;
                    // An aggregate contributes only its inner exceptions. Its own summary message
                    // is skipped, and so is its InnerException, which repeats one of the items.
                    case AggregateException aggregate:
                        foreach (var inner in aggregate.InnerExceptions)
                        {
                            Collect(inner);
                        }
                        return;
                }
                // Deduplication is by exact message text. Example: an aggregate holding two
                // exceptions both saying "timeout" yields one "timeout" line.
                if (!messages.Contains(ex.Message))
                {
                    messages.Add(ex.Message);
                }
                Collect(ex.InnerException);
            }
        }
    }
}
