using UnityEngine;

namespace Tallavo.WWTBACS
{
    [System.Serializable]
    public class WWTBACSQuestion
    {
        [SerializeField]
        LangString questionText;
        [SerializeField]
        LangString[] options = new LangString[4];
        [SerializeField]
        LangString detail;

        public int AnswerIndex;
        public Sprite detailThumbnail;
        public bool answered;

        /// <summary>
        /// Whether the recorded answer was right.
        /// </summary>
        public bool AnswerValue { get; private set; }

        public string QuestionText => questionText.Text;
        public string[] Options => System.Array.ConvertAll(options, o => o.Text);
        public string Detail => detail.Text;

        public void SetAnswer(int answer)
        {
            answered = true;
            AnswerValue = answer == AnswerIndex;

            WWTBACSHandler.Instance.LoadDetail(this);
            WWTBACSHandler.Instance.UpdateProgress();
        }
    }
}
