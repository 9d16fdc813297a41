// Stand-in for TextMesh Pro (namespace TMPro): a text component that holds its text, counts its
// characters and words, and tells listeners when the text changes. It draws nothing. Written for
// this project from the game's own calls, not TextMesh Pro's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public struct TMP_WordInfo
    {
        public int lastCharacterIndex;
    }

    /// <summary>What the layout of a text found: every character counts; a word is a run of
    /// letters, digits and apostrophes.</summary>
    public class TMP_TextInfo
    {
        public int characterCount;
        public int wordCount;
        public TMP_WordInfo[] wordInfo = new TMP_WordInfo[0];

        internal static TMP_TextInfo Of(string text)
        {
            List<TMP_WordInfo> words = new List<TMP_WordInfo>();
            for (int i = 0; i < text.Length; i++)
            {
                if (!IsWordChar(text[i])) continue;
                while (i + 1 < text.Length && IsWordChar(text[i + 1])) i++;
                words.Add(new TMP_WordInfo { lastCharacterIndex = i });
            }
            return new TMP_TextInfo { characterCount = text.Length, wordCount = words.Count, wordInfo = words.ToArray() };
        }

        private static bool IsWordChar(char c) { return char.IsLetterOrDigit(c) || c == '\'' || c == '\u2019'; }
    }

    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = "";
        [SerializeField] private int m_maxVisibleCharacters = 99999;
        [NonSerialized] private TMP_TextInfo _textInfo;
        [NonSerialized] private string _infoFor;

        /// <summary>Setting a different text raises TMPro_EventManager.TEXT_CHANGED_EVENT.</summary>
        public virtual string text
        {
            get { return m_text; }
            set
            {
                value = value ?? "";
                if (value == m_text) return;
                m_text = value;
                TMPro_EventManager.TEXT_CHANGED_EVENT.Call(this);
            }
        }

        public int maxVisibleCharacters { get { return m_maxVisibleCharacters; } set { m_maxVisibleCharacters = value; } }

        /// <summary>Always describes the current text.</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                if (_textInfo == null || !ReferenceEquals(_infoFor, m_text)) ForceMeshUpdate();
                return _textInfo;
            }
        }

        public void ForceMeshUpdate()
        {
            _infoFor = m_text ?? "";
            _textInfo = TMP_TextInfo.Of(_infoFor);
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>A list of listeners that are called with the object that raised it.</summary>
    public class TMP_ObjectEvent
    {
        private readonly List<Action<UnityEngine.Object>> _listeners = new List<Action<UnityEngine.Object>>();
        public void Add(Action<UnityEngine.Object> listener) { _listeners.Add(listener); }
        public void Remove(Action<UnityEngine.Object> listener) { _listeners.Remove(listener); }
        public void Call(UnityEngine.Object obj) { foreach (Action<UnityEngine.Object> l in _listeners.ToList()) l(obj); }
    }

    public static class TMPro_EventManager
    {
        /// <summary>Raised with the TMP_Text whose text changed.</summary>
        public static readonly TMP_ObjectEvent TEXT_CHANGED_EVENT = new TMP_ObjectEvent();
    }
}
