/*
 * Keeps a stack of screen states and reports State.None for an empty stack. Top and Pop return
 * None instead of throwing when empty, and Matches is false in that case, so callers can test the
 * current screen with the two static predicates without checking the count.
 */
using System;
using System.Collections.Generic;

namespace BRIBEVEL.Kart.Client.UI.Framework
{
    public class SceneContext
    {
        public enum State
        {
            None = 0,
            MainMenu,
            Gameplay,
            InventorySelection,
            InventoryLevel,
            InventoryRank,
            InventoryConsumable,
            InventoryStash,
            Upgrade,
            CurrentSPCup,
            Story,
            Store,
            GachaResults,
            PartySelection,
            GameModes,
            Events,
            Ranked,
            CurrentMPCup,
            KartSelection,
            Tasks,
            KartShop
        }

        /// <summary>
        /// Predicates meant for Matches; even ContextNotPlaying yields false through Matches when
        /// the stack is empty.
        /// </summary>
        public static readonly Func<State, bool> ContextIsPlaying =
            currentState => currentState == State.Gameplay;

        public static readonly Func<State, bool> ContextNotPlaying =
            currentState => currentState != State.Gameplay;

        private readonly Stack<State> states;

        public SceneContext()
        {
            states = new Stack<State>();
        }

        public State Top()
        {
            if (StatesCount <= 0) return State.None;
            return states.Peek();
        }

        public void Push(State state)
        {
            states.Push(state);
        }

        public State Pop()
        {
            // Top is read before popping so the removed state is returned, or None with nothing
            // removed.
            var topState = Top();
            if (StatesCount > 0) states.Pop();
            return topState;
        }

        public void Clear()
        {
            states.Clear();
        }

        public int StatesCount => states.Count;

        public bool Matches(Func<State, bool> predicate)
        {
            var currentState = Top();
            return currentState != State.None && predicate(currentState);
        }

        /// <summary>
        /// Pops until MainMenu is on top and leaves it there; Peek throws on an empty stack, so a
        /// MainMenu entry must be on the stack.
        /// </summary>
        public void PopUntilMainMenu()
        {
            while (states.Peek() != State.MainMenu)
            {
                states.Pop();
            }
        }
    }
}
