using UnityEngine;

namespace Tallavo.WWTBACS
{
    /// <summary>
    /// A scene object that holds one question. StartGame puts a question mark on it.
    /// </summary>
    public class WWTBACSQuestionObject : MonoBehaviour
    {
        [SerializeField]
        int questionID;

        public void Init()
        {
            WWTBACSHandler.Instance.AddQuestionMark(questionID, transform);
        }
    }
}
