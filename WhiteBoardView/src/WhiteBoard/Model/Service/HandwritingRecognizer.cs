/*
 * Recognizes handwriting with the ink analysis InkAnalyzer, optionally routed to a
 * language-specific recognizer. The constructor looks up a recognizer GUID for the given LCID in a
 * fixed table, falling back to the primary language ID and then to a default. It creates a custom
 * recognizer node only if the analyzer reports that GUID as installed. Recognize adds the strokes,
 * analyzes them and collects the best string with its alternates, then removes the strokes so each
 * call starts from an empty analyzer. Disposal releases the analyzer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Ink;
using WpfApplicationFramework;

namespace WhiteBoard.Model.Service
{
    public class HandwritingRecognizer : DisposableObject
    {
        /// <summary>
        /// Fallback used when neither the full LCID nor its primary language ID is in the table.
        /// </summary>
        static readonly System.Guid _defaultRecognizerGuid = new System.Guid("6d1087d7-61d2-495f-9293-5b7b1c3fceab");

        readonly Dictionary<int, System.Guid> _recognizerGuidDict;
        InkAnalyzer _analyzer;
        CustomRecognizerNode _customRecognizer;

        public HandwritingRecognizer() : this(null)
        {
        }
        /// <summary>
        /// A null LCID, or a GUID that is not installed, leaves _customRecognizer null, and strokes
        /// then go to the analyzer's default recognition.
        /// </summary>
        public HandwritingRecognizer(int? lcid)
        {
            // 言語ごとのGUIDセット
            _recognizerGuidDict = CreateCustomRecognizerGuidDictionary();
            _analyzer = new InkAnalyzer();
            if (lcid.HasValue)
            {
                var guid = GetCustomRecognizerGuid(_analyzer, _recognizerGuidDict, lcid.Value, _defaultRecognizerGuid);
                if (guid.HasValue)
                    _customRecognizer = _analyzer.CreateCustomRecognizer(guid.Value);
            }
        }

        protected override void OnDisposeManagedResource()
        {
            // The node is cleared before the analyzer that created it is disposed.
            _customRecognizer = null;
            if (_analyzer != null)
            {
                _analyzer.Dispose();
                _analyzer = null;
            }
            base.OnDisposeManagedResource();
        }

        /// <summary>
        /// ストロークを認識し、結果を出力する。
        /// </summary>
        /// <param name="strokes">認識対象のストローク</param>
        /// <returns>認識結果</returns>
        public List<string> Recognize(StrokeCollection strokes)
        {
            List<string> resultStrings = new List<string>();
            if (_customRecognizer != null)
                _analyzer.AddStrokesToCustomRecognizer(strokes, _customRecognizer);
            else
                _analyzer.AddStrokes(strokes);
            // All added strokes are marked as writing so the analysis treats them as text rather
            // than drawing.
            _analyzer.SetStrokesType(strokes, StrokeType.Writing);
            _analyzer.Analyze();
            string resultString = _analyzer.GetRecognizedString();
            // An empty recognition result gives an empty list; otherwise the best string comes
            // first.
            if (!string.IsNullOrEmpty(resultString))
            {
                resultStrings.Add(resultString);

                //認識語リスト
                foreach (var res in _analyzer.GetAlternates())
                {
                    var rs = res.RecognizedString;
                    // Only alternates equal to the best string are skipped; alternates that repeat
                    // each other are kept.
                    if (resultString != rs)
                        resultStrings.Add(rs);
                }
            }
            // Removing the strokes keeps them from piling up in the analyzer and affecting later
            // calls.
            _analyzer.RemoveStrokes(strokes);
            return resultStrings;
        }

        /// <summary>
        /// ストロークを認識し、結果を出力する。
        /// </summary>
        /// <param name="strokes">認識対象のストローク</param>
        /// <returns>認識結果</returns>
        public List<string> Recognize(IEnumerable<Stroke> strokes)
        {
            // Copies the sequence into a StrokeCollection for the main overload.
            StrokeCollection sc = new StrokeCollection(strokes);
            return Recognize(sc);
        }

        #region 辞書

        public static Dictionary<int, System.Guid> CreateCustomRecognizerGuidDictionary()
        {
            // Keys are matched against the full LCID first and then against its primary language
            // ID.
            return new Dictionary<int, System.Guid>
            {
                { 17 , new System.Guid("6d4087d7-61d2-495f-9293-5b7b1c3fceab") },
                { 9 , new System.Guid("6d1087d7-61d2-495f-9293-5b7b1c3fceab") },
                { 12 , new System.Guid("6d3087d7-61d2-495f-9293-5b7b1c3fceab") },
                { 10 , new System.Guid("7c74c2ec-aada-4b67-a1e4-b1b6a3a87e47") },
                { 7 , new System.Guid("6d2087d7-61d2-495f-9293-5b7b1c3fceab") },
                { 25 , new System.Guid("473731f7-7681-4817-baa5-e1f1dd2de4a6") },
                { 2052 , new System.Guid("6d6087d7-61d2-495f-9293-5b7b1c3fceab") },
                { 16 , new System.Guid("815e2586-c5fb-4fea-9992-328172360483") }
		    };
        }

        public static Guid? GetCustomRecognizerGuid(InkAnalyzer analyzer, IDictionary<int, Guid> dict, int lcid, Guid? defaultGuid = null)
        {
            Guid guid;
            // For example, LCID 1041 is 0x411, which is not a key; 0x411 & 0x3FF is 0x11, which is
            // 17, so the entry for 17 is used.
            if (!dict.TryGetValue(lcid, out guid))
            {
                // 下位10ビット(主言語ID)に変換して検索する
                if (!dict.TryGetValue(lcid & 0x03ff, out guid))
                {
                    // ないなら、デフォルトがあるかどうか
                    if (!defaultGuid.HasValue)
                        return null;
                    guid = defaultGuid.Value;
                }
            }

            // 優先順位の高いGUIDに一致するか
            var recognizers = analyzer.GetInkRecognizersByPriority();
            foreach (var recognizer in recognizers)
                if (recognizer.Guid == guid)
                    return guid;

            return null;
        }

        #endregion

    }
}
