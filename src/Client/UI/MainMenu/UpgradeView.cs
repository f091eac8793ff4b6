/*
 * Holds the widgets of the kart upgrade screen, which has a level tab and a rank tab, and turns UI
 * button presses into C# events that the controller subscribes to. Switching tabs toggles the
 * matching on and off tab graphics and shows one of the level and rank sub-views. The After
 * methods play a particle effect with a matching sound once an upgrade has happened. All event
 * handlers are dropped when the object is destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Utils;
using BRIBEVEL.Kart.Utils.Analytics;

namespace BRIBEVEL.Kart.Client.UI.MainMenu
{
	public class UpgradeView : MonoBehaviour
	{
		public RectTransform BaseRect;

		[SerializeField] private RectTransform tabLevelOff;
		[SerializeField] private RectTransform tabRankOff;
		[SerializeField] private RectTransform tabLevelOn;
		[SerializeField] private RectTransform tabRankOn;
		[SerializeField] private ParticleSystem levelUpFx;
		[SerializeField] private ParticleSystem rankUpFx;
		[SerializeField] private ParticleSystem xpUpFx;
		[SerializeField] private AudioSource audioSource;
		[SerializeField] private AudioClip levelUpClip;
		[SerializeField] private AudioClip rankUpClip;
		[SerializeField] private AudioClip xpUpClip;

		public KartInformationView KartInfoView;
		public KartLevelUpgradeView KartLevelUpgradeView;
		public KartRankUpgradeView KartRankUpgradeView;
		public event Action KartUpgradeLevelAction;
		public event Action KartUpgradeRankAction;
		public event Action LevelTabSelected;
		public event Action RankTabSelected;

		void OnDestroy()
		{
			// Clearing the events drops every subscriber's delegate, so this destroyed view no
			// longer holds any of them or calls them.
			KartUpgradeLevelAction = null;
			KartUpgradeRankAction = null;
			LevelTabSelected = null;
			RankTabSelected = null;
		}

		public void Setup(string currentKartId)
		{
			KartInfoView.Setup(false);
			KartLevelUpgradeView.Setup();
			KartRankUpgradeView.Setup();
			// The screen always opens on the level tab, and LevelTabSelected is then raised so a
			// subscribed controller hears about that selection.
			ChangeTabToLevel();
			OnLevelUpTab();
		}

		public void ChangeTabToLevel()
		{
			// The Off graphic is shown for the inactive tab and the On graphic for the active one;
			// ChangeTabToRank sets the exact inverse.
			tabLevelOff.gameObject.SetActive(false);
			tabRankOff.gameObject.SetActive(true);
			tabLevelOn.gameObject.SetActive(true);
			tabRankOn.gameObject.SetActive(false);
			KartLevelUpgradeView.gameObject.SetActive(true);
			KartRankUpgradeView.gameObject.SetActive(false);
		}

		public void ChangeTabToRank()
		{
			tabLevelOff.gameObject.SetActive(true);
			tabRankOff.gameObject.SetActive(false);
			tabLevelOn.gameObject.SetActive(false);
			tabRankOn.gameObject.SetActive(true);
			KartLevelUpgradeView.gameObject.SetActive(false);
			KartRankUpgradeView.gameObject.SetActive(true);
		}

		public void OnLevelUpTab()
		{
			LevelTabSelected?.Invoke();
		}

		public void OnRankUpTab()
		{
			RankTabSelected?.Invoke();
		}

		public void OnKartUpgradeLevelButton()
		{
			KartUpgradeLevelAction?.Invoke();
		}

		public void OnKartUpgradeRankButton()
		{
			KartUpgradeRankAction?.Invoke();
		}

		public void AfterLevelUp()
		{
			levelUpFx.Play(true);
			// All three effects share one AudioSource, so setting its clip and calling Play
			// restarts it and cuts off any upgrade sound still playing.
			audioSource.clip = levelUpClip;
			audioSource.Play();
		}

		public void AfterRankUp()
		{
			rankUpFx.Play(true);
			audioSource.clip = rankUpClip;
			audioSource.Play();
		}

		public void AfterXpUp()
		{
			xpUpFx.Play(true);
			audioSource.clip = xpUpClip;
			audioSource.Play();
		}
	}
}
