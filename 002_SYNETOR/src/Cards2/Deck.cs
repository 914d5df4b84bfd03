/*
 * Holds a shuffled array of card IDs for one round and deals them in order by advancing an index.
 * Construction builds one or more 52-card decks, each in its own block of 64 IDs, then shuffles
 * the whole array several times using the supplied Random or CryptoRandom.Instance. Pick turns the
 * next ID into a PlayingCard stamped with the round and owner, while Bury skips one. After Dispose
 * drops the array, both of them throw.
 */
using System;
using System.Diagnostics.Contracts;
using System.Linq;

using Lanlavel.Base;

using SYNETOR.Online2;
using SYNETOR.Online2.Interfaces;

namespace SYNETOR.Cards2 {
    public sealed class Deck : IDisposable {
        public enum Mode {
            Standard
        }

        private int[] cards;
        private int pickIndex = 0;
        private InstanceID<IRound> RoundID;

        public Deck(InstanceID<IRound> roundID, int decks, Mode mode) {
            Init(CryptoRandom.Instance, roundID, decks, mode);
        }
        public Deck(Random random, InstanceID<IRound> roundID, int decks, Mode mode) {
            Init(random, roundID, decks, mode);
        }
        private void Init(Random random, InstanceID<IRound> roundID, int decks, Mode mode) {
            RoundID = roundID;
            cards = GenerateCards(decks, mode);
            // Runs between 4 and 11 passes, since Next(8) returns 0–7.
            int shuffles = random.Next(8) + 4;
            for (int i = 0; i < shuffles; ++i) {
                Shuffle(random);
            }
        }

        public void Shuffle(Random random) {
            int len = cards.Length;
            int top = len - 1;

            // Walks top from the last index down to 1 and swaps each slot with a random slot in
            // 0..top, itself included, so every order is equally likely.
            while (top > 0) {
                int rand = random.Next(top + 1);
                if (rand != top) {
                    int value = cards[rand];
                    cards[rand] = cards[top];
                    cards[top] = value;
                }
                --top;
            }
        }

        public PlayingCard Pick(InstanceID<IPlayer> ownerID, int ownerIndex) {
            if (cards == null) {
                throw new ObjectDisposedException("Deck was disposed");
            }
            // Reading past the last card throws IndexOutOfRangeException from the array access.
            return new PlayingCard(cards[pickIndex++], RoundID, ownerID, ownerIndex);
        }
        public void Bury() {
            if (cards == null) {
                throw new ObjectDisposedException("Deck was disposed");
            }
            pickIndex++;
        }

        public void Dispose() {
            cards = null;
        }

        private int[] GenerateCards(int decks, Mode mode) {
            if (decks < 0) {
                throw new ArgumentException("Invalid deck count specified");
            }
            int numCards;
            switch (mode) {
            case Mode.Standard:
                numCards = 52;
                break;
            default:
                throw new ArgumentException("Invalid deck mode specified");
            }
            int[] c = new int[decks * numCards];
            int i = 0;
            for (int d = 0; d < decks; ++d) {
                // Deck d starts at d * 64, so deck 1 uses 64–115, and PlayingCard's modulo-64
                // decoding gives the same faces for every deck. Zero decks yields an empty array.
                int deckBase = (d << 6);
                for (int n = 0; n < numCards; ++n, ++i) {
                    c[i] = deckBase + n;
                }
            }

            return c;
        }

        #region Cheating
        private static void CheatSwap(ref int i, ref int j) {
            int tmp = i;
            i = j;
            j = tmp;
        }

        private void Cheat(int[] cardsI) {
            int from = 0;
            int len = cards.Length;
            // Positions count from index 0, not from pickIndex. Each requested ID is swapped into
            // the next front slot. If the ID is absent, such as a joker in Standard mode or -1
            // from "X", the array grows by one and the tail shifts right to make room for it.
            foreach (int id in cardsI) {
                int idx = Array.IndexOf(cards, id);
                if (idx < 0) {
                    // Insert if not present
                    Array.Resize(ref cards, len + 1);
                    Array.Copy(cards, from, cards, from + 1, len - from);
                    cards[from] = id;
                    ++len;
                } else {
                    CheatSwap(ref cards[idx], ref cards[from]);
                }
                ++from;
            }
        }

        public void Cheat(string[] cardsS) {
            int[] cardsI = new int[cardsS.Length];
            int i = 0;
            foreach (string cardS in cardsS) {
                // Every tag is parsed before the deck changes, so an invalid tag throws and leaves
                // the order untouched.
                cardsI[i++] = PlayingCard.IDFromString(cardS);
            }
            Cheat(cardsI);
        }
        #endregion
    }
}
