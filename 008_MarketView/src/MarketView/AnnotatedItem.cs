/*
 * Holds one tree option: a data object with its display texts, substitution symbol and open-button
 * settings, plus static helpers that add markup to text. Only the constructor sets the data and
 * button values; the texts and Symbol are filled later through setters. DiffText marks runs of
 * target that match the pattern with WrapAdded.
 */
using System.Text;
using System.Windows.Media;

namespace MarketView
{
    /// <summary>
    /// Структура для хранения данных о выбранном в Дереве варианте подстановки термина
    /// </summary>
    internal sealed class AnnotatedItem
    {
        readonly object _data;
        string _text;
        string _annotatedText;
        string _infoText;
        readonly bool _isOpenButtonVisible;
        readonly string _openButtonToolTip;
        readonly ImageSource _openButtonImageSource;
        string _symbol;

        public AnnotatedItem(object data, string openButtonToolTip, ImageSource openButtonImageSource) 
        {
            _data = data;
            // The open button is shown only when an image is given; a tooltip alone does not make
            // it visible.
            _isOpenButtonVisible = openButtonImageSource != null;
            _openButtonToolTip = openButtonToolTip;
            _openButtonImageSource = openButtonImageSource;
        }

        /// <summary>
        /// Данные об экземпляре или спецификации
        /// </summary>
        public object Data => _data;

        /// <summary>
        /// Отображаемый текст опции. Может включать знак подстановки (символ). 
        /// </summary>
        public string Text { get => _text; set => _text = value; }

        /// <summary>
        /// Часть Text c техническим описанием
        /// </summary>
        public string AnnotatedText { get => _annotatedText; set => _annotatedText = value; }

        public string InfoText { get => _infoText; set => _infoText = value; }

        /// <summary>
        /// Видимость кнопки открытия в Дереве
        /// </summary>
        public bool IsOpenButtonVisible => _isOpenButtonVisible;

        public string OpenButtonToolTip => _openButtonToolTip;

        public ImageSource OpenButtonImageSource => _openButtonImageSource;

        /// <summary>
        /// Знак подстановки
        /// </summary>
        public string Symbol { get => _symbol; set => _symbol = value; }

        /// <summary>
        /// Вычисляет различающуюся часть двух строк
        /// </summary>
        /// <param name="fromStart">true - первые различия, false - последние различия</param>
        public static string DiffText(string pattern, string target, bool fromStart)
        {
            // A null or empty pattern returns target unchanged, with no markup.
            if (string.IsNullOrEmpty(pattern))
                return target;

            int targetLength = target.Length;
            int patternLength = pattern.Length;
            int ti = 0;
            int pi = 0;
            StringBuilder s = new StringBuilder();

            // Each pass starts a new segment at ti and compares it with the pattern from its first
            // character, because pi is reset to 0 at the end of the pass; for pattern "ab" and
            // target "abc", the first pass wraps "ab" and the second appends "c" plain.
            while (ti < targetLength)
            {
                StringBuilder ss = new StringBuilder(target.Substring(ti, 1));

                bool success = pattern[pi++] == target[ti++];
                // With fromStart only the first segment can match, so the rest of target is
                // appended one character at a time without markup.
                if (fromStart && ti > 1)
                {
                    success = false;
                }
                while (success && (ti < targetLength && pi < patternLength))
                {
                    ss.Append(target[ti]);
                    success = pattern[pi++] == target[ti++];
                }
                // A segment counts as matched when it ran until the pattern or target ended; a
                // failed segment keeps all characters read, including the mismatching one.
                if (success)
                {
                    s.Append(WrapAdded(ss.ToString()));
                }
                else
                {
                    s.Append(ss.ToString());
                }
                pi = 0;
            }

            return s.ToString();
        }

        public static string WrapAdded(string s)
        {
            return M.PAR.InBoldOpen() + s + M.PAR.InBoldClose();
        }

        public static string WrapRemoved(string s)
        {
            return M.PAR.InFirstBoldOpen() + s + M.PAR.InBoldClose();
        }

        public static string WrapChanged(string s)
        {
            return M.PAR.InLastBoldOpen() + s + M.PAR.InBoldClose();
        }

    }
}
