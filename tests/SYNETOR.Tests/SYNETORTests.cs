/*
 * Unit tests of shared game and online types: card encoding, seeded decks, role-based access, type
 * lookup by name, typed RPC callbacks, a dictionary view over derived values, InstanceID equality
 * and JSON round trips, and JSON patches. Each test builds its own objects and shares no state
 * with the others. Seeded Random instances make the deck orders repeatable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanlavel.Base.Errors;
using SYNETOR.Cards2;
using SYNETOR.Client2.Poker;
using SYNETOR.Online2;
using SYNETOR.Online2.Attributes;
using SYNETOR.Online2.Interfaces;
using SYNETOR.Online2.PokerInterfaces;
using SYNETOR.Online2.Roles;
using SYNETOR.Online2.RPCTypes;
using Xunit;

namespace SYNETOR.Tests
{
    public class SYNETORTests
    {
        [Fact]
        public void PlayingCardsReadTagsIdsAndWriteTheirText()
        {
            // Text is rank then suit letter; 3H maps to ID 40 and prints back as "3H".
            var card = new PlayingCard("3H");
            Assert.Equal(40, card.ID);
            Assert.Equal(CardKind.Heart, card.Kind);
            Assert.Equal(CardValue.Three, card.Value);
            Assert.Equal("3H", card.ToString());
            Assert.Equal("Three of Heart", card.ToFriendlyString());
            Assert.Equal("AS", new PlayingCard(64 + 12).ToString());
            Assert.Equal("TC", new PlayingCard(21).ToString());

            Assert.Equal(CardColor.Black, new PlayingCard("2S").Color);
            Assert.Equal(CardColor.Black, new PlayingCard("KC").Color);
            Assert.Equal(CardColor.Red, new PlayingCard("QD").Color);
            Assert.Equal(CardColor.Red, card.Color);

            // Every ID from 0 to 53 must survive the trip to text and back through IDFromString.
            for (var id = 0; id < 54; id++)
                Assert.Equal(id, PlayingCard.IDFromString(new PlayingCard(id).ToString()));
            // IDs 52 and 53 are the two cards outside the four suits: 53 is a wildcard and 52 has
            // kind Other.
            Assert.True(new PlayingCard(53).Wildcard);
            Assert.Equal(CardKind.Other, new PlayingCard(52).Kind);

            // ID 54 constructs without error; the range check fires only when Kind, Value or Color
            // is read.
            Assert.Throws<InvalidCardException>(() => new PlayingCard(54).Kind);
            Assert.Throws<InvalidCardException>(() => new PlayingCard(54).Value);
            Assert.Throws<InvalidCardException>(() => new PlayingCard(54).Color);
            // Bad text fails at construction, unlike a bad numeric ID.
            Assert.Throws<InvalidCardException>(() => new PlayingCard("3Z"));
            // "X" is a face-down card: it prints as "X" and has no kind to read.
            var hidden = new PlayingCard("X");
            Assert.False(hidden.Visible);
            Assert.Equal("X", hidden.ToString());
            Assert.Throws<InvalidCardException>(() => hidden.Kind);
        }

        [Fact]
        public void DeckShufflesPicksBuriesAndCheats()
        {
            var round = new InstanceID<IRound>("round");
            var owner = new InstanceID<IPlayer>("p1");
            var deck = new Deck(new Random(3), round, 1, Deck.Mode.Standard);
            // One deck gives exactly 52 picks covering each ID once, in shuffled order.
            var ids = Enumerable.Range(0, 52).Select(i => deck.Pick(owner, 0).ID).ToList();
            Assert.Equal(Enumerable.Range(0, 52), ids.OrderBy(i => i));
            Assert.NotEqual(Enumerable.Range(0, 52), ids);
            // The 53rd pick from an emptied deck throws.
            Assert.Throws<IndexOutOfRangeException>(() => deck.Pick(owner, 0));

            deck = new Deck(new Random(4), round, 2, Deck.Mode.Standard);
            // Cheat puts the named cards on top in the given order, so AS is dealt first.
            deck.Cheat(new[] { "AS", "KH" });
            var first = deck.Pick(owner, 1);
            Assert.Equal("AS", first.ToString());
            // A picked card carries the round and owner passed to the deck and to Pick.
            Assert.Equal(round, first.RoundID);
            Assert.Equal(owner, first.OwnerID);
            // Bury discards the next card, so the KH placed second is not dealt next.
            deck.Bury();
            Assert.NotEqual("KH", deck.Pick(owner, 1).ToString());

            deck = new Deck(new Random(5), round, 1, Deck.Mode.Standard);
            deck.Cheat(new[] { "EB" });
            Assert.Equal("EB", deck.Pick(owner, 0).ToString());
            // Cheat checks every card text and throws on unreadable ones.
            Assert.Throws<InvalidCardException>(() => deck.Cheat(new[] { "1Q" }));
            deck.Dispose();
            // After Dispose the deck refuses further use.
            Assert.Throws<ObjectDisposedException>(() => deck.Bury());

            // A fair pass can leave a card in its slot.
            var order = "SCDH".SelectMany(k => "23456789TJQKA".Select(r => r.ToString() + k)).ToArray();
            var stayed = 0;
            // order lists suits S, C, D, H with ranks 2 to A. This fits the IDs checked above (TC
            // is 21 = 13 + 8, 3H is 40 = 39 + 1), so the card at position i has ID i. A pick whose
            // ID equals its position therefore stayed in place through Shuffle, and ten seeds must
            // produce at least one such card.
            for (var seed = 0; seed < 10; seed++)
            {
                deck = new Deck(new Random(seed), round, 1, Deck.Mode.Standard);
                deck.Cheat(order);
                deck.Shuffle(new Random(seed));
                stayed += Enumerable.Range(0, 52).Count(i => deck.Pick(owner, 0).ID == i && i > 1);
            }
            Assert.NotEqual(0, stayed);
        }

        [Fact]
        public void RolesGrantAccessAlongTheirChains()
        {
            var org = new InstanceID<IOrganization>("org");
            var otherOrg = new InstanceID<IOrganization>("other");
            var me = new InstanceID<IPlayer>("me");
            var anonymous = new ReadAccessAttribute(typeof(AnonymousRole));
            var player = new ExecuteAccessAttribute(typeof(PlayerRole));
            var director = new ExecuteAccessAttribute(typeof(DirectorRole));
            var manager = new ExecuteAccessAttribute(typeof(ManagerRole));
            var owner = new ReadWriteAccessAttribute(typeof(OwnerRole));

            // A role meets the requirement of any role below it in its chain: a player passes an
            // anonymous read, and the admin roles pass manager and player requirements.
            Assert.True(new PlayerRole().CanAccess(org, anonymous));
            Assert.False(new AnonymousRole().CanAccess(org, player));
            Assert.True(new AdminRole().CanAccess(org, manager));
            Assert.True(new SuperAdminRole().CanAccess(org, player));

            // Organization-scoped roles pass only for their own organization, and an organizer
            // does not reach manager level.
            Assert.True(new ManagerRole(org).CanAccess(org, director));
            Assert.False(new OrganizerRole(org).CanAccess(org, manager));
            Assert.False(new ManagerRole(org).CanAccess(otherOrg, director));
            // A DirectorRole also passes when the ID is a checkpoint, not only its organization.
            Assert.True(new DirectorRole(org).CanAccess(new InstanceID<ICheckpoint>("c"), director));

            // An owner role passes only for the player it was built with.
            Assert.True(new PlayerOwnerRole(me).CanAccess(me, owner));
            Assert.False(new PlayerOwnerRole(me).CanAccess(new InstanceID<IPlayer>("you"), owner));
            Assert.Throws<ArgumentNullException>(() => new OwnerRole(null));
            // An access attribute rejects any type that isn't a role.
            Assert.Throws<ArgumentException>(() => new ReadAccessAttribute(typeof(string)));

            var group = new GroupToken(new IRole[] { new PlayerOwnerRole(me), new ManagerRole(org) });
            // Adding a role equal to one already held is ignored, so the count stays at 2.
            group.AddRole(new ManagerRole(org));
            Assert.Equal(2, group.Count());
            // The group passes when any one of its roles passes.
            Assert.True(group.CanAccess(org, manager));
            Assert.True(group.CanAccess(me, owner));
            Assert.False(group.CanAccess(otherOrg, manager));
            // Group equality compares the roles held, not the order they were given in.
            Assert.True(group == new GroupToken(new IRole[] { new ManagerRole(org), new PlayerOwnerRole(me) }));
            // Removal finds the role by equality, so a fresh ManagerRole(org) removes the stored
            // one.
            group.RemoveRole(new ManagerRole(org));
            Assert.False(group.CanAccess(org, manager));
            Assert.False(new GroupToken(new IRole[0]).AppliesTo(org));
        }

        [Fact]
        public void TypeResolverFindsTypesByNameAndListsInterfaces()
        {
            // Types resolve by full name, and also by a lowercase short name; unknown names give
            // null instead of throwing.
            Assert.Equal(typeof(IPokerTable), TypeResolver.ResolveType("SYNETOR.Online2.PokerInterfaces.IPokerTable"));
            Assert.Equal(typeof(PushEvent), TypeResolver.ResolveType("pushevent"));
            Assert.Null(TypeResolver.ResolveType("No.Such.Type"));
            var interfaces = TypeResolver.ResolveInterfaces(typeof(IPokerTable));
            // The type itself comes first, followed by the interfaces it inherits, such as ITable.
            Assert.Equal(typeof(IPokerTable), interfaces[0]);
            Assert.Contains(typeof(ITable), interfaces);
        }

        [Fact]
        public void RPCResponseActionPassesTypedValuesAndErrors()
        {
            int got = -1;
            IError gotError = null;
            IRPCResponseAction action = new RPCResponseAction<int>((value, error) => { got = value; gotError = error; });
            // The untyped Act casts the value to int before calling the typed callback.
            action.Act(5, null);
            Assert.Equal(5, got);
            var failure = new BaseError("no", ErrorType.InvalidAction);
            // Passing only an error calls the callback with default(int), 0, and that error.
            action.Act(failure);
            Assert.Equal(0, got);
            Assert.Same(failure, gotError);
            // A value of the wrong type fails the cast.
            Assert.Throws<InvalidCastException>(() => action.Act("five", null));
        }

        [Fact]
        public void DowncastedDictionaryShowsDerivedValuesAsTheirBase()
        {
            var inner = new Dictionary<string, PokerTournamentRegistration>
            {
                { "a", new PokerTournamentRegistration { Chips = 10 } },
            };
            // The outer dictionary is a view over inner, typed by the base class. Reads and writes
            // pass through to inner.
            IDictionary<string, TournamentRegistration> outer = new DowncastedDictionary<string, TournamentRegistration, PokerTournamentRegistration>(inner);
            Assert.Same(inner["a"], outer["a"]);
            outer.Add("b", new PokerTournamentRegistration { Chips = 20 });
            // A value that isn't a PokerTournamentRegistration is stored in inner as null.
            outer["c"] = new TournamentRegistration();
            Assert.Null(inner["c"]);
            // Only a and b hold poker registrations: 10 + 20 = 30, and "c" is skipped by OfType.
            Assert.Equal(30, outer.Values.OfType<PokerTournamentRegistration>().Sum(r => r.Chips));
            Assert.Equal(new[] { "a", "b", "c" }, outer.Select(p => p.Key).OrderBy(k => k));
            TournamentRegistration found;
            Assert.True(outer.TryGetValue("b", out found));
            // A missing key returns false and sets the out value to null.
            Assert.False(outer.TryGetValue("z", out found));
            Assert.Null(found);
            var copy = new KeyValuePair<string, TournamentRegistration>[5];
            copy[4] = new KeyValuePair<string, TournamentRegistration>("kept", null);
            // Copying at index 1 fills slots 1 to 3 with the three pairs and leaves slot 4
            // untouched.
            outer.CopyTo(copy, 1);
            Assert.Equal(3, copy.Skip(1).Take(3).Count(p => p.Key != null));
            Assert.Equal("kept", copy[4].Key);
            // Removal also goes through to inner, leaving two entries.
            Assert.True(outer.Remove("a"));
            Assert.Equal(2, inner.Count);
        }

        [Fact]
        public void InstanceIDsCompareByIDAndTravelAsJsonValuesAndKeys()
        {
            var a = new InstanceID<IPlayer>("p1", "Alice");
            // Equality looks only at the ID: the alias is ignored, and comparing with null is
            // false.
            Assert.True(a == new InstanceID<IPlayer>("p1"));
            Assert.False(a != new InstanceID<IPlayer>("p1"));
            Assert.True(a != new InstanceID<IPlayer>("p2", "Alice"));
            Assert.False(a == null);
            Assert.Equal("p1", a.ToString());
            Assert.Equal(typeof(IPlayer).FullName, a.FullTypeName);
            // A global ID uses the interface's name as its ID.
            Assert.Equal("IWorld", ID.Global<IWorld>().ID);

            var json = ClientJsonHelper.Instance;
            // JSON keeps the alias as well as the ID.
            var value = json.DeserializeObject<InstanceID<IPlayer>>(json.SerializeObject(a));
            Assert.Equal("Alice", value.Alias);
            Assert.Equal(a, value);

            var registration = new PokerTournamentRegistration { CurrentTable = new InstanceID<ITable>("t", "Table 1") };
            var map = new Dictionary<InstanceID<IPlayer>, PokerTournamentRegistration> { { a, registration } };
            var text = json.SerializeObject(map);
            // The untyped deserializer returns the typed dictionary, so the serialized text
            // carries its type. IDs used as keys keep their aliases, and so do IDs nested in
            // values.
            var back = (Dictionary<InstanceID<IPlayer>, PokerTournamentRegistration>)json.DeserializeObject(text);
            Assert.Equal("Alice", back.Keys.Single().Alias);
            Assert.Equal("t", back[a].CurrentTable.ID);
            Assert.Equal("Table 1", back[a].CurrentTable.Alias);
        }

        [Fact]
        public void PatchTurnsTheOldJsonIntoTheNew()
        {
            const string before = "{\"Name\":\"Table 1\",\"Chips\":[100,200,300]}";
            const string after = "{\"Name\":\"Table 1\",\"Chips\":[90,220,300],\"Dealer\":\"p2\"}";
            // The patch records a 40-character hash of the original text in O and of the result in
            // R.
            var patch = Patch.Create(before, after);
            Assert.Equal(Patch.Hash(before), patch.O);
            Assert.Equal(Patch.Hash(after), patch.R);
            Assert.Equal(40, patch.R.Length);

            var pushed = new PushPatchEvent { Patch = patch, ObjectID = "t", TypeName = typeof(ITable).ToString() };
            var received = (PushPatchEvent)ClientJsonHelper.Instance.DeserializeObject(ClientJsonHelper.Instance.SerializeObject(pushed));
            // After serializing the event and reading it back, the patch still rebuilds the new
            // JSON exactly from the old text.
            Assert.Equal(after, received.Patch.Apply(before));
            Assert.Contains(patch.O, received.ToString());
            // Applying the patch to different text throws instead of producing a result.
            Assert.Throws<InvalidOperationException>(() => received.Patch.Apply("{\"Other\":true}"));
        }
    }
}
