/*
 * Plays the end-of-race ranking as a timed coroutine. It clears old rows and adds one ranking cell
 * per race result, with a short delay between rows. After a cup race the player won, it animates
 * cup points and moves the cells into their new cup order. When the animation ends it raises
 * FinishedAnimatingResults, then shows the next button labeled by the outcome. The two entry
 * points differ only in whether cup data is passed, and OnNextButton relays the click through
 * OnNextAction.
 */
using System.Linq;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Gameplay
{
    public class ResultsView : AnimatedViewUi
    {
        [SerializeField]
        private Transform rankingView;

        [SerializeField]
        private GameObject rankingCellPrefab;

        [SerializeField]
        private Button nextButton;

        [SerializeField]
        private Text nextButtonLabel;

        [SerializeField]
        private RectTransform connectionBox;

        public event System.Action OnNextAction;
        public event System.Action FinishedAnimatingResults;

        /// <summary>
        /// Hides the button each time the view is enabled, so it appears only when the results
        /// sequence or SetTryAgain shows it.
        /// </summary>
        private void OnEnable()
        {
            nextButton.gameObject.SetActive(false);
        }

        public void OnNextButton()
        {
            connectionBox.gameObject.SetActive(false);
            OnNextAction?.Invoke();
        }

        private void OnDestroy()
        {
            OnNextAction = null;
            FinishedAnimatingResults = null;
        }

        public void SetResults(bool won, System.Collections.Generic.IReadOnlyCollection<RaceResult> raceResults, System.Collections.Generic.IReadOnlyCollection<Protos.CupResult> cupResults, string playerId, GameModesConfig gmConfig, int maxPositionToProgress)
        {
            // Both entry points clear earlier rows before starting the coroutine, so a second call
            // does not stack rows.
            connectionBox.gameObject.SetActive(false);

            foreach (Transform child in rankingView)
            {
                Destroy(child.gameObject);
            }

            StartCoroutine(ShowResults(won, false, raceResults, playerId, maxPositionToProgress, cupResults, gmConfig));
        }

        public void SetQuickRaceResults(bool won, System.Collections.Generic.IReadOnlyCollection<RaceResult> raceResults, string playerId, int maxPositionToProgress)
        {
            connectionBox.gameObject.SetActive(false);

            foreach (Transform child in rankingView)
            {
                Destroy(child.gameObject);
            }

            StartCoroutine(ShowResults(won, true, raceResults, playerId, maxPositionToProgress));
        }

        public void SetTryAgain()
        {
            connectionBox.gameObject.SetActive(true);
            nextButton.gameObject.SetActive(true);
            nextButtonLabel.text = "TRY AGAIN";
        }

        private System.Collections.IEnumerator ShowResults(bool won, bool quickRace, System.Collections.Generic.IReadOnlyCollection<RaceResult> raceResults, string playerId, int maxPositionToProgress, System.Collections.Generic.IReadOnlyCollection<Protos.CupResult> cupResults = null, GameModesConfig gmConfig = null)
        {
            // The layout group is turned back on so new rows are placed by layout; the cup branch
            // later turns it off.
            var cells = new System.Collections.Generic.List<RankingCellView>();
            var posList = new System.Collections.Generic.List<Vector3>();
            var noCupCells = new System.Collections.Generic.HashSet<RankingCellView>();
            rankingView.GetComponent<LayoutGroup>().enabled = true;
            foreach (var r in raceResults)
            {
                var go = Instantiate(rankingCellPrefab, rankingView);
                var rankingCell = go.GetComponent<RankingCellView>();
                rankingCell.SetRaceInfo(r.Name, r.Position, maxPositionToProgress, r.PlayerId == playerId);

                // Cup columns appear only for a won cup race. A racer with no matching cup result
                // keeps the row but is left out of the later move.
                if (!won || quickRace)
                {
                    rankingCell.DisableCupInfo();
                }
                else
                {
                    var cupResult = cupResults.FirstOrDefault(c => c.PlayerId == r.PlayerId);

                    if (cupResult == null)
                    {
                        rankingCell.DisableCupInfo();
                        noCupCells.Add(rankingCell);
                    }
                    else
                    {
                        rankingCell.SetCupInfo(cupResult.Position, gmConfig.GetRacePoints(r.Position), cupResult.Score);
                    }
                }

                cells.Add(rankingCell);
                // Rows appear 0.1 seconds apart, so eight results take 0.8 seconds before the
                // 1.5-second pause.
                yield return new WaitForSeconds(0.1f);
            }

            yield return new WaitForSeconds(1.5f);

            if (!quickRace && won && cupResults.Count > 0)
            {
                // posList records every row's laid-out position in row order, giving the target
                // slots the rows move into.
                foreach (var c in cells)
                {
                    posList.Add(c.transform.position);
                    c.AnimatePoints();
                }

                yield return new WaitForSeconds(1f);

                // Turned off before moving, so the layout group does not snap the rows back to
                // their slots.
                rankingView.GetComponent<LayoutGroup>().enabled = false;

                foreach (var c in cells)
                {
                    if (!noCupCells.Contains(c))
                    {
                        c.MoveToFinalPosition(posList);
                    }
                }
            }

            yield return new WaitForSeconds(0.75f);

            FinishedAnimatingResults?.Invoke();

            yield return new WaitForSeconds(0.75f);

            nextButton.gameObject.SetActive(true);
            // Uses the won flag passed in, so a lost race reads RETRY.
            nextButtonLabel.text = won ? "NEXT" : "RETRY";
        }
    }
}
