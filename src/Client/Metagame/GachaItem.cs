/*
 * Holds one gacha entry: the gacha, an amount, the time it becomes available, a fragment count and
 * a fragment id. Everything except the gacha and the fragment id can be changed after
 * construction.
 */
using System;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Metagame
{
    public class GachaItem
    {
        public readonly Gacha Gacha;
        public DateTime TimeToBeAvailable;
        public int Fragments;
        public int Amount;
        public readonly string FragmentId;

        public GachaItem(Gacha gacha, int amount, DateTime timeAvailable, int fragments, string fragmentId)
        {
            Gacha = gacha;
            TimeToBeAvailable = timeAvailable;
            Fragments = fragments;
            Amount = amount;
            FragmentId = fragmentId;
        }
    }
}
