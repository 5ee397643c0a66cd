// Stand-in for TextMesh Pro: text components that keep their text and colour and report every text set.
using System;
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public static event System.Action<TMP_Text> TextChanged;

        [SerializeField] string m_text;
        public Color color = Color.white;

        public string text
        {
            get => m_text;
            set
            {
                m_text = value;
                TextChanged?.Invoke(this);
            }
        }
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }
}
