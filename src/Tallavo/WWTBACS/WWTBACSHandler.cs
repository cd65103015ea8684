/*
 * Runs a multiple-choice quiz tied to an AR image target, along with its start, play, ending and
 * answer-detail panels. Other scripts reach it through the static Instance. OpenQuestion loads a
 * question into the option UI, and the option toggles report choices back through SelectAnswer.
 * AnswerQuestion plays the reveal and then hands the stored choice to the question. UpdateProgress
 * ends the round once every question is flagged answered, and FinishGame turns the number of
 * correct answers into a percentage and a message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using EasyAR;
using Tallavo;
using UnityEngine.UI;

namespace Tallavo.WWTBACS
{
    public class WWTBACSHandler : MonoBehaviour
    {
        /// <summary>
        /// The first instance to wake sets this, and WWTBACSOptionUI calls back through it.
        /// </summary>
        public static WWTBACSHandler Instance;

        [SerializeField]
        GameObject startingPanel, playPanel, endingPanel, questionMarkPrefab;
        [SerializeField]
        Transform basePanel;
        [SerializeField]
        TextMeshProUGUI scoreText;
        [SerializeField]
        GameObject okNotice;
        [SerializeField]
        Animator okAnim, questionAnim;
        [SerializeField]
        TallavoImageTargetBehaviour targetBehaviour;
        [SerializeField]
        GameObject questionBlock;

        [Header("Finish UI")]

        [SerializeField]
        TextMeshProUGUI finishMessageText;
        [SerializeField]
        LangString[] scoreMessage;

        /// <summary>
        /// Holds the choice waiting for confirmation. A value of -1 means no choice, and only
        /// SelectAnswer sets it.
        /// </summary>
        int tempAnswer;
        /// <summary>
        /// OpenQuestion is the only place that sets activeQuestion and questionID, and it always
        /// sets both to the same value.
        /// </summary>
        int activeQuestion;

        [Header("Qestions Prequisites")]
        public WWTBACSQuestion[] questions;
        [SerializeField]
        WWTBACSOptionUI optionUI;
        [SerializeField]
        GameObject questionUIPanel;
        [SerializeField]
        GameObject[] answerHighlights;
        int questionID;

        [Header("Answer Detail")]
        [SerializeField]
        GameObject detailPanel;
        [SerializeField]
        TextMeshProUGUI answerValueText, detailText;
        [SerializeField]
        Image detailThumbnail;
        [SerializeField]
        string rightMessageIND;
        [SerializeField]
        string rightMessageENG, wrongMessageIND, wrongMessageENG;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                // A later duplicate destroys only this component and leaves its GameObject in
                // place.
                Destroy(this);
            }
        }

        void Start()
        {
            // Subscribed once in Start, these handlers switch the background music when the image
            // target is found or lost.
            targetBehaviour.TargetFound += OnTargetFound;
            targetBehaviour.TargetLost += OnTargetLost;
        }

        public void StartGame()
        {
            foreach (WWTBACSQuestionObject q in FindObjectsOfType<WWTBACSQuestionObject>())
            {
                q.Init();
            }
        }

        void OnTargetFound(TargetAbstractBehaviour behaviour)
        {
            SoundHandler.ChangeBGM(2);
        }

        void OnTargetLost(TargetAbstractBehaviour behaviour)
        {
            SoundHandler.ChangeBGM(0);
        }

        /// <summary>
        /// Counts the questions flagged answered and calls FinishGame once that count reaches the
        /// array length.
        /// </summary>
        public void UpdateProgress()
        {
            int progress = 0;
            foreach (WWTBACSQuestion question in questions)
            {
                if (question.answered)
                {
                    progress++;
                }
            }

            if (progress >= questions.Length)
            {
                FinishGame();
            }
        }

        public void FinishGame()
        {
            foreach (WWTBACSQuestionMark mark in FindObjectsOfType<WWTBACSQuestionMark>())
            {
                Destroy(mark.gameObject);
            }
            // The score is a float so the division keeps its fraction. For example, 7 correct out
            // of 9 gives 7 / 9 * 100 = 77.8, which rounds to 78.
            float score = 0;
            foreach (WWTBACSQuestion q in questions)
            {
                if (q.AnswerValue)
                {
                    score++;
                }
            }

            int endScore = Mathf.RoundToInt(score / questions.Length * 100);
            scoreText.text = endScore.ToString();

            // The bands are 0–50 for scoreMessage[0], 51–80 for [1], 81–90 for [2] and 91–100 for
            // [3], so a score of 78 picks [1]. scoreMessage needs at least four entries.
            if (endScore <= 50)
            {
                finishMessageText.text = scoreMessage[0].Text;
            }
            else if (endScore <= 80)
            {
                finishMessageText.text = scoreMessage[1].Text;
            }
            else if (endScore <= 90)
            {
                finishMessageText.text = scoreMessage[2].Text;
            }
            else
            {
                finishMessageText.text = scoreMessage[3].Text;
            }


            playPanel.SetActive(false);
            endingPanel.SetActive(true);
        }

        /// <summary>
        /// Only the answered flags are cleared before the panels swap from ending back to starting.
        /// </summary>
        public void ResetGame()
        {
            foreach (WWTBACSQuestion question in questions)
            {
                question.answered = false;
            }
            endingPanel.SetActive(false);
            startingPanel.SetActive(true);
        }

        /// <summary>
        /// A negative value hides the OK notice and stores no choice, while any other value shows
        /// the notice. The OK animation and sound play in both cases, and the value waits in
        /// tempAnswer until AnswerQuestion uses it.
        /// </summary>
        public void SelectAnswer(int ans)
        {
            if (ans < 0)
            {
                okNotice.SetActive(false);
            }
            else
            {
                okNotice.SetActive(true);
            }
            okAnim.SetTrigger("Action");
            tempAnswer = ans;
            SoundHandler.PlaySFX(0);
        }

        public void AddQuestionMark(int qID, Transform anchor)
        {
            // The new marker is parented to basePanel and given its question ID and the scene
            // anchor it tracks.
            GameObject qm = Instantiate(questionMarkPrefab, basePanel);

            qm.GetComponent<WWTBACSQuestionMark>().Init(qID, anchor);
        }

        public void OpenQuestion(int qID)
        {
            // The question block stays hidden while a question is open, and AnswerQuestion turns
            // it back on.
            questionBlock.SetActive(false);
            questionID = qID;
            questionUIPanel.SetActive(true);
            questionAnim.SetTrigger("Action");
            activeQuestion = qID;
            // LoadQuestion ends by calling SelectAnswer(-1), so each newly opened question starts
            // with no choice stored.
            optionUI.LoadQuestion(questions[qID]);
        }

        public void AnswerQuestion()
        {
            // When no choice is stored, the call does nothing and the question panel stays open.
            if (tempAnswer < 0)
            {
                return;
            }
            // The choice is passed by value, so changing the selection during the animation does
            // not change what gets recorded. The question block comes back at once, before the
            // reveal finishes.
            StartCoroutine(AnimateAnswer(questions[questionID].AnswerIndex, tempAnswer));
            questionBlock.SetActive(true);
        }

        /// <summary>
        /// Only the correct option's highlight flashes, three times in all.
        /// </summary>
        IEnumerator AnimateAnswer(int correctIndex, int answer)
        {
            int i = 0;

            answerHighlights[correctIndex].SetActive(true);
            SoundHandler.PlaySFX(10);
            while (i < 2)
            {
                yield return new WaitForSeconds(0.5f);
                answerHighlights[correctIndex].SetActive(false);
                yield return new WaitForSeconds(0.3f);
                answerHighlights[correctIndex].SetActive(true);
                SoundHandler.PlaySFX(10);
                i++;
            }
            // The highlight turns on at 0 s, and the flashes end at 1.6 s (two rounds of 0.5 s
            // plus 0.3 s). The answer is recorded and the panel closed at 3.6 s.
            yield return new WaitForSeconds(2f);
            questions[activeQuestion].SetAnswer(answer);
            questionUIPanel.SetActive(false);
            answerHighlights[correctIndex].SetActive(false);
        }

        string RightMessage
        {
            get
            {
                // Any language other than Indonesia or English yields an empty string, and
                // WrongMessage follows the same rule.
                switch (InGameConfiguration.InterfaceLanguage)
                {
                    case Language.Indonesia:
                        return rightMessageIND;
                    case Language.English:
                        return rightMessageENG;
                    default:
                        return string.Empty;
                }
            }
        }

        string WrongMessage
        {
            get
            {
                switch (InGameConfiguration.InterfaceLanguage)
                {
                    case Language.Indonesia:
                        return wrongMessageIND;
                    case Language.English:
                        return wrongMessageENG;
                    default:
                        return string.Empty;
                }
            }
        }


        public void LoadDetail(WWTBACSQuestion wq)
        {
            detailPanel.SetActive(true);
            // The conditional operator binds more loosely than +, so a right answer shows
            // RightMessage alone. A wrong answer shows WrongMessage followed directly by the
            // correct option's text, for example WrongMessage + Options[2] when AnswerIndex is 2.
            answerValueText.text = wq.AnswerValue? RightMessage : WrongMessage + wq.Options[wq.AnswerIndex];
            detailText.text = wq.Detail;
            detailThumbnail.sprite = wq.detailThumbnail;
        }
    }
}
