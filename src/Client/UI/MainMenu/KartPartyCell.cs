/*
 * One cell of the kart party list. Setup fills the endurance text and bar, cc, sprite and tier
 * stars, and marks the kart alive. SetDead and SetAlive dim or restore the cell, and a click
 * raises OnClickAction with the kart id and the dead flag. A cooldown swaps the endurance display
 * for the cooldown marker.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.MainMenu {
    public class KartPartyCell : MonoBehaviour {
        [SerializeField]
        private Text endurance;

        [SerializeField]
        private Text cc;

        [SerializeField]
        private Image kart;

        [SerializeField]
        private CanvasGroup group;

        [SerializeField]
        private Image enduranceBar;

        [SerializeField]
        private GameObject enduranceHolder;

        [SerializeField]
        private GameObject[] tierStars;

        [SerializeField]
        private GameObject coolDown;

        private string id;
        private bool dead;
        public event Action<string, bool> OnClickAction;

        public void Setup(string kartId, float hpPercent, string hp, string ccKart, int tier, Sprite kartSprite) {
            this.id = kartId;
            this.endurance.text = hp;
            this.cc.text = ccKart;
            this.kart.sprite = kartSprite;
            this.dead = false;
            // hpPercent goes straight into Image.fillAmount, which is clamped to 0..1. It is
            // therefore a fraction, for example 0.4 for 40 percent.
            enduranceBar.fillAmount = hpPercent;

            // Stars below the tier are shown: tier 2 with five stars activates the first two. A
            // tier above the star count shows all of them.
            for (int i = 0; i < tierStars.Length; i++) {
                tierStars[i].SetActive(i < tier);
            }
        }

        public void SetEnduranceEnabled(bool isEnabled) {
            enduranceHolder.SetActive(isEnabled);
        }

        public void SetDead() {
            dead = true;
            group.alpha = 0.75f;
        }

        public void SetAlive() {
            dead = false;
            group.alpha = 1f;
        }

        public void SetOnCooldown(bool isOnCooldown) {
            // Clearing the cooldown reactivates the endurance holder, even after an earlier
            // SetEnduranceEnabled(false).
            coolDown.SetActive(isOnCooldown);
            enduranceHolder.SetActive(!isOnCooldown);
        }

        public void OnKartPartyClick() {
            OnClickAction?.Invoke(id, dead);
        }

        private void OnDestroy() {
            OnClickAction = null;
        }
    }
}
