/*
 * Coin item: using it tells the owner a coin was used and plays a short animation of two coins
 * rising and vanishing above the kart. The item expires two seconds into that animation.
 */
using DG.Tweening;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class CoinItem : BaseItem
    {
        [SerializeField] private GameObject firstCoin;
        [SerializeField] private GameObject secondCoin;

        private Vector3 originalScale = new Vector3(0.2f, 0.2f, 0.2f);

        /// <summary>
        /// Resets both coins to hidden, centered and at scale 0.2, so reuse replays from the start.
        /// </summary>
        protected override void SummonImpl()
        {
            firstCoin.SetActive(false);
            firstCoin.transform.localPosition = Vector3.zero;
            firstCoin.transform.localScale = originalScale;

            secondCoin.SetActive(false);
            secondCoin.transform.localPosition = Vector3.zero;
            secondCoin.transform.localScale = originalScale;
        }

        protected override void UseImpl(Transform parent)
        {
            transform.localPosition = Vector3.zero;
            Owner.UsedCoin();

            // Timeline: the first coin appears at 0 s, rises 2.5 units by 0.3 s and shrinks away
            // by 0.4 s. The second appears at 0.2 s, rises by 0.5 s and shrinks by 0.6 s. Expire
            // fires at 2 s.
            var sequence = DOTween.Sequence();

            sequence.AppendCallback(() => firstCoin.SetActive(true));
            sequence.Append(firstCoin.transform.DOLocalMoveY(2.5f, 0.3f));
            sequence.Append(firstCoin.transform.DOScale(0, 0.1f));

            sequence.InsertCallback(0.2f, () => secondCoin.SetActive(true));
            sequence.Insert(0.2f, secondCoin.transform.DOLocalMoveY(2.5f, 0.3f));
            sequence.Insert(0.5f, secondCoin.transform.DOScale(0, 0.1f));

            sequence.InsertCallback(2f, Expire);

            // The spins run outside the sequence: 100 loops of 0.1 s, about 10 s of turning.
            firstCoin.transform.DOLocalRotate(new Vector3(0, 360f, 0), 0.1f, RotateMode.FastBeyond360)
                .SetLoops(100);
            secondCoin.transform.DOLocalRotate(new Vector3(0, 360f, 0), 0.1f, RotateMode.FastBeyond360)
                .SetLoops(100);
        }
    }
}
