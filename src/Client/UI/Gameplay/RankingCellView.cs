/*
 * One row of the race results. It shows the race position, name and an outcome colour, then counts
 * race points into cup points and tweens to its place in the cup standings. SetCupInfo must run
 * before AnimatePoints and MoveToFinalPosition, which use the counters and final position it
 * stores.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Gameplay
{
    public class RankingCellView : MonoBehaviour
    {
        /// <summary>
        /// The background colours are translucent (alpha 100/255); the highlight colour is opaque.
        /// </summary>
        private static readonly Color noColor = new Color(0, 0, 0, 100f / 255);
        private static readonly Color wonFirstColor = new Color(100f/255, 210f/255, 0, 100f/255);
        private static readonly Color wonColor = new Color(80f/255, 160f/255, 0, 100f/255);
        private static readonly Color lostColor = new Color(170f/255, 0, 0, 100f/255);
        private static readonly Color highlightColor = new Color(1, 215f/255, 0, 1);
        /// <summary>
        /// Trigger name hashed once so SetTrigger skips a string lookup on each call.
        /// </summary>
        private static readonly int show = Animator.StringToHash("Show");

        [SerializeField] private Animator animator;
        [SerializeField] private Text labelPosition;
        [SerializeField] private Text labelName;
        [SerializeField] private Text labelRacePoints;
        [SerializeField] private Text labelCupPoints;
        [SerializeField] private Image imageBackground;

        private int racePointsAnim;
        private int cupPointsAnim;
        private int finalPosition;
        
        public void SetRaceInfo(string playerName, int racePosition, int maxPositionToProgress, bool highlight)
        {
            labelPosition.text = $"#{racePosition}";
            labelName.text = playerName;
            animator.SetTrigger(show);
            // Example with maxPositionToProgress 4: position 1 gets wonFirstColor, 3 gets wonColor
            // and 5 gets lostColor.
            if (racePosition == 1) imageBackground.color = wonFirstColor;
            else if (racePosition <= maxPositionToProgress) imageBackground.color = wonColor;
            else imageBackground.color = lostColor;

            if (!highlight) return;
            labelPosition.color = highlightColor;
            labelName.color = highlightColor;
            labelRacePoints.color = highlightColor;
            labelCupPoints.color = highlightColor;
        }

        public void SetCupInfo(int cupPosition, int racePoints, int cupPoints)
        {
            racePointsAnim = racePoints;
            // cupPoints already includes this race's points, so the cup label starts from the
            // earlier total: race 10 with cup 35 shows "+10" and "25 points".
            cupPointsAnim = cupPoints - racePoints;
            finalPosition = cupPosition;
                
            labelRacePoints.gameObject.SetActive(racePoints > 0);
            labelRacePoints.text = $"+{racePointsAnim}";
            labelCupPoints.gameObject.SetActive(cupPoints > 0);
            labelCupPoints.text = $"{cupPointsAnim} points";
        }

        public void DisableCupInfo()
        {
            labelRacePoints.gameObject.SetActive(false);
            labelCupPoints.gameObject.SetActive(false);
        }

        public void AnimatePoints()
        {
            // Started by method name, which in Unity lets StopCoroutine with the same name stop
            // it.
            StartCoroutine(nameof(AnimatePointsCoroutine));
        }

        /// <summary>
        /// Moves one point per 1/15 s, so 10 points take about 0.67 s. The cup label ends at the
        /// full cup total and the race label is cleared.
        /// </summary>
        private IEnumerator AnimatePointsCoroutine()
        {
            while (racePointsAnim > 0)
            {
                racePointsAnim--;
                cupPointsAnim++;
                labelRacePoints.text = $"+{racePointsAnim}";
                labelCupPoints.text = $"{cupPointsAnim} points";
                yield return new WaitForSeconds(1f / 15);
            }
            labelRacePoints.text = "";
        }

        /// <summary>
        /// Indexes pos by finalPosition − 1, so the list needs an entry for every cup position; it
        /// tweens there over 0.5 s while the background fades to noColor.
        /// </summary>
        public void MoveToFinalPosition(List<Vector3> pos)
        {
            labelPosition.text = $"#{finalPosition}";
            transform.DOMove(pos[finalPosition - 1], 0.5f);
            imageBackground.DOColor(noColor, 0.5f);
        }
    }
}
