using UnityEngine;

namespace Tallavo.WWTBACS
{
    /// <summary>
    /// The mark over a question object. It follows its anchor, and its button opens the question.
    /// </summary>
    public class WWTBACSQuestionMark : MonoBehaviour
    {
        int questionID;
        Transform anchor;

        public void Init(int qID, Transform anchor)
        {
            questionID = qID;
            this.anchor = anchor;
            transform.position = anchor.position;
        }

        void Update()
        {
            transform.position = anchor.position;
        }

        public void Open()
        {
            WWTBACSHandler.Instance.OpenQuestion(questionID);
        }
    }
}
