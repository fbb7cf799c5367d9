/*
 * Plain stand-in for Windows' Ink Analysis (IAWinFX.dll with IACore.dll and the installed
 * handwriting recognizers), which no package registry serves and which runs only on Windows with
 * the Tablet PC components. It holds only the members the program calls and recognizes nothing:
 * no recognizer is installed, so the start-up probe finds no language, and analysing strokes
 * yields an empty string and no alternates.
 */
using System.Collections.Generic;

namespace System.Windows.Ink
{
    /// <summary>
    /// How the analyzer is to treat strokes.
    /// </summary>
    public enum StrokeType
    {
        Writing,
    }

    /// <summary>
    /// An installed handwriting recognizer.
    /// </summary>
    public class InkRecognizer
    {
        public Guid Guid { get; private set; }
    }

    /// <summary>
    /// One alternate result of an analysis.
    /// </summary>
    public class AnalysisAlternate
    {
        public string RecognizedString { get; private set; }
    }

    /// <summary>
    /// A node that sends the strokes added to it to one recognizer.
    /// </summary>
    public class CustomRecognizerNode
    {
        internal CustomRecognizerNode()
        {
        }
    }

    /// <summary>
    /// Analyses strokes. Without recognizers the result is always empty.
    /// </summary>
    public class InkAnalyzer : IDisposable
    {
        /// <summary>
        /// The installed recognizers, highest priority first: none in this stand-in.
        /// </summary>
        public IList<InkRecognizer> GetInkRecognizersByPriority()
        {
            return new InkRecognizer[0];
        }

        public CustomRecognizerNode CreateCustomRecognizer(Guid recognizerGuid)
        {
            return new CustomRecognizerNode();
        }

        public void AddStrokes(StrokeCollection strokes)
        {
        }

        public void RemoveStrokes(StrokeCollection strokes)
        {
        }

        public void AddStrokesToCustomRecognizer(StrokeCollection strokes, CustomRecognizerNode customRecognizer)
        {
        }

        public void SetStrokesType(StrokeCollection strokes, StrokeType strokeType)
        {
        }

        /// <summary>
        /// Analyses the added strokes. No recognizer is available, so nothing is recognized.
        /// </summary>
        public void Analyze()
        {
        }

        public string GetRecognizedString()
        {
            return String.Empty;
        }

        public IList<AnalysisAlternate> GetAlternates()
        {
            return new AnalysisAlternate[0];
        }

        public void Dispose()
        {
        }
    }
}
