/*
 * Fills a four-option question view and reports toggle choices to WWTBACSHandler.Instance.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Tallavo.WWTBACS
{
    public class WWTBACSOptionUI : MonoBehaviour
    {
        public TextMeshProUGUI questionText;
        public TextMeshProUGUI[] optionText;
        public Toggle[] questionToggle;

        public void LoadQuestion(WWTBACSQuestion q)
        {
            questionText.text = q.QuestionText;
            // Exactly four options and four toggles are expected. The SelectAnswer(-1) call
            // afterwards leaves no choice stored.
            for (int i = 0; i < 4; i++)
            {
                optionText[i].text = q.Options[i];
                questionToggle[i].isOn = false;
            }
            WWTBACSHandler.Instance.SelectAnswer(-1);
        }

        public void OptionValueChange(int t)
        {
            // Only a toggle turning on is reported, so turning one off keeps the previous choice
            // stored.
            if (questionToggle[t].isOn)
            {
                WWTBACSHandler.Instance.SelectAnswer(t);
            }
        }
    }
}
