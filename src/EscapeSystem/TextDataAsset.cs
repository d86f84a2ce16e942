/*
 * Builds dialogue lines for a text window from tab-separated text assets loaded from Resources by
 * level name. The first request for a level parses the whole file into call tags with their line
 * bodies and caches the result. GetTextData then splits each body into text, name, character tag,
 * point and face tag. Character sprites come from the Inspector list through GetCharaData and
 * GetFaceSprite.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EscapeSystem
{
    /// <summary>
    /// テキストウィンドウのデータ。Resources/TextData/レベル名 の「呼び出しタグ[TAB]本文」の行を読む。
    /// 本文の後ろに[TAB]名前[TAB]キャラタグ[TAB]ポイント[TAB]表情タグの列を続けてもよい（どの列も空や省略でよい）。
    /// 同じタグが続く行が一つのTextDataの各行になる
    /// </summary>
    public class TextDataAsset : MonoBehaviour
    {
        #region// データ

        public class TextData
        {
            public TextEvent start = new TextEvent();
            public TextEvent end = new TextEvent();
            public List<DataObj> dataobjs;
        }

        /// <summary>
        /// ウィンドウに出す一行
        /// </summary>
        public class DataObj
        {
            public string text, charatag, charaname, point, facetag;
            public float sendspeed;
            public TextEvent start = new TextEvent();
            public TextEvent end = new TextEvent();
        }

        /// <summary>
        /// 表示の前後に呼ぶ処理
        /// </summary>
        public class TextEvent
        {
            public Action action;
            public IEnumerator ienumerator;
        }

        [Serializable]
        public class TextureData
        {
            public string tag;
            public Sprite chara;
            public List<Sprite> faces = new List<Sprite>();

            /// <summary>
            /// 名前がfacetagの表情。無ければ立ち絵
            /// </summary>
            public Sprite GetFaceSprite(string facetag)
            {
                // Null entries are skipped, and the first sprite whose name equals the face tag
                // wins.
                Sprite face = faces.Find(sprite => sprite != null && sprite.name == facetag);
                return face != null ? face : chara;
            }
        }

        #endregion

        /// <summary>
        /// 文字送りの速さ（全行に使う。0以下は一度に表示）
        /// </summary>
        [SerializeField]
        float sendspeed = 0f;

        [SerializeField]
        List<TextureData> charas = new List<TextureData>();

        /// <summary>
        /// レベルごとに読んだ行（タグ→本文の並び）。無いレベルはnull
        /// </summary>
        readonly Dictionary<string, Dictionary<string, List<string>>> levels = new Dictionary<string, Dictionary<string, List<string>>>();

        /// <summary>
        /// レベルかタグが無ければnull
        /// </summary>
        public TextData GetTextData(string leveltag, string calltag)
        {
            Dictionary<string, List<string>> level = GetLevel(leveltag);
            List<string> texts;
            if (level == null || !level.TryGetValue(calltag, out texts))
            {
                return null;
            }

            // A new TextData is built on each call, so callers may change it without touching the
            // cache.
            TextData textdata = new TextData();
            textdata.dataobjs = new List<DataObj>();
            foreach (string text in texts)
            {
                // Four padding tabs guarantee five columns. A body with only text and a name
                // therefore yields an empty character tag, point and face tag, and any columns
                // past the fifth are ignored.
                string[] columns = (text + "\t\t\t\t").Split('\t');
                DataObj dataobj = new DataObj();
                dataobj.text = columns[0];
                dataobj.charaname = columns[1];
                dataobj.charatag = columns[2];
                dataobj.point = columns[3];
                dataobj.facetag = columns[4];
                // Every line takes the one speed set in the Inspector.
                dataobj.sendspeed = sendspeed;
                textdata.dataobjs.Add(dataobj);
            }
            return textdata;
        }

        /// <summary>
        /// タグのキャラ画像。無ければnull
        /// </summary>
        public TextureData GetCharaData(string charatag)
        {
            return charas.Find(chara => chara.tag == charatag);
        }

        Dictionary<string, List<string>> GetLevel(string leveltag)
        {
            Dictionary<string, List<string>> level;
            // A level that failed to load is cached as null too, so its asset is requested only
            // once.
            if (levels.TryGetValue(leveltag, out level))
            {
                return level;
            }

            TextAsset asset = Resources.Load<TextAsset>("TextData/" + leveltag);
            if (asset != null)
            {
                level = Parse(asset.text);
            }
            levels.Add(leveltag, level);
            return level;
        }

        /// <summary>
        /// 「タグ[TAB]本文」の行を読む。タブの無い行は飛ばす
        /// </summary>
        static Dictionary<string, List<string>> Parse(string source)
        {
            Dictionary<string, List<string>> level = new Dictionary<string, List<string>>();
            // The byte order mark is stripped, and trimming \r below lets both LF and CRLF files
            // parse.
            string[] lines = source.TrimStart('\uFEFF').Split('\n');
            foreach (string rawline in lines)
            {
                string line = rawline.TrimEnd('\r');
                // Only the first tab splits the line. The tag is whatever comes before it,
                // possibly empty, and the rest keeps its own tabs as the body columns.
                int tab = line.IndexOf('\t');
                if (tab < 0)
                {
                    continue;
                }

                string calltag = line.Substring(0, tab);
                List<string> texts;
                // Lines sharing a tag are gathered in file order, even when lines with other tags
                // lie between them.
                if (!level.TryGetValue(calltag, out texts))
                {
                    texts = new List<string>();
                    level.Add(calltag, texts);
                }
                texts.Add(line.Substring(tab + 1));
            }
            return level;
        }
    }
}
