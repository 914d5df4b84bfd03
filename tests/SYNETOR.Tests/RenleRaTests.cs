/*
 * Tests the client scripts without a running game: CSV splitting, translation lookup with language
 * fallback, email checks, table sorting and filtering, token replacement in text fields, avatar
 * stepping, tournament copying, menu resizing and an MRU cache. Each test class derives from
 * ScriptTests. xUnit builds a new instance for every test, so that constructor runs before each
 * test and gives it an empty PlayerPrefs store. Language and avatar choices saved by one test
 * therefore do not leak into the next. Time-driven behaviour is advanced by hand with
 * Engine.Frame, and prefabs are put into Resources.Assets before any code loads them by name.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SYNETOR.Tests
{
    /// <summary>
    /// Gives each test class of the client scripts PlayerPrefs of its own.
    /// </summary>
    public abstract class ScriptTests
    {
        protected ScriptTests()
        {
            // The GUID gives each test its own folder. The path must be set before Reload so that
            // PlayerPrefs reads from the new, empty location.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "renlera-" + Guid.NewGuid());
            PlayerPrefs.Reload();
            UnityEngine.Debug.Quiet = true;
        }
    }

    public class RenleRaTests : ScriptTests
    {
        [Fact]
        public void CSVSplitReadsQuotedFields()
        {
            // A quoted field keeps its comma, and a doubled quote inside it becomes one quote, so
            // "say ""hi""" reads as say "hi". The trailing comma yields a final empty field.
            Assert.Equal(new[] { "Action", "Win", "Username", "Smith, J", "Text", "say \"hi\"", "" },
                PosGuiLayers.CSVSplit("Action,Win,Username,\"Smith, J\",Text,\"say \"\"hi\"\"\","));
            // Empty input yields one empty field, not an empty array.
            Assert.Equal(new[] { "" }, PosGuiLayers.CSVSplit(""));
        }

        [Fact]
        public void PosTranslatorFollowsTheLanguageAndFallsBack()
        {
            // The list order is part of the expectation: English first, then Español.
            Assert.Equal(new[] { "English", "Español" }, PosTranslator.GetLanguageKeys());
            Assert.Equal("OK", PosTranslator.GetValue("GUI_MainMenu_OK"));
            // A missing key returns the given fallback; with no fallback it returns the key
            // itself.
            Assert.Equal("fallback", PosTranslator.GetValue("No_Such_Key", "fallback"));
            Assert.Equal("No_Such_Key", PosTranslator.GetValue("No_Such_Key"));
            // The translator follows the language stored through PosPrefsManager, so the same key
            // now gives the Spanish text.
            PosPrefsManager.SetGameplayLanguage("Español");
            Assert.Equal("Aceptar", PosTranslator.GetValue("GUI_MainMenu_OK", "x"));
            Assert.NotNull(PosTranslator.GetTexture2D("FoldSticker"));
            // An unknown language name falls back to the English text instead of failing.
            PosPrefsManager.SetGameplayLanguage("Klingon");
            Assert.Equal("OK", PosTranslator.GetValue("GUI_MainMenu_OK"));
        }

        [Fact]
        public void IsValidEmailTakesOneWholeAddress()
        {
            Assert.True(SYNETORUtils.IsValidEmail("dana@example.com"));
            Assert.False(SYNETORUtils.IsValidEmail("dana"));
            // The whole string must be one address, so trailing text makes it invalid.
            Assert.False(SYNETORUtils.IsValidEmail("dana@example.com extra"));
            Assert.False(SYNETORUtils.IsValidEmail(""));
        }

        /// <summary>
        /// Builds a row with two text cells added in the order "name", "count". Index 0 is the name
        /// and GetTextFieldIndex("count") resolves to 1.
        /// </summary>
        static GameObject RowPrefab()
        {
            return Engine.Asset(() =>
            {
                var row = new GameObject("Row");
                var manager = row.AddComponent<GUI2TableRowManager>();
                foreach (var name in new[] { "name", "count" })
                {
                    var cell = new GameObject(name);
                    cell.transform.SetParent(row.transform, false);
                    var field = cell.AddComponent<GUI2TextFieldManager>();
                    manager.textFields.Add(field);
                }
                return row;
            });
        }

        [Fact]
        public void GUI2TableManagerSortsAndFiltersRows()
        {
            // The table loads its row prefab from "DynamicLoad/" plus rowPrefabName, so this key
            // must match "TestRow".
            Resources.Assets["DynamicLoad/TestRow"] = RowPrefab();
            var table = new GameObject("Table").AddComponent<GUI2TableManager>();
            table.rowPrefabName = "TestRow";
            // Sorts on count first, then name. The expected order Alpha(9), alpha2(10), beta(10),
            // gamma(100) shows that counts compare as numbers, not as text (as text "9" would sort
            // last). The tie at 10 is settled by name.
            table.sortColumns.AddRange(new[] { 1, 0 });
            foreach (var entry in new[] { "beta:10", "Alpha:9", "gamma:100", "alpha2:10" })
            {
                var row = table.CreateRow(entry);
                row.SetTextField(0, entry.Split(':')[0]);
                row.SetTextField(row.GetTextFieldIndex("count"), entry.Split(':')[1]);
            }
            table.SortTable();
            Assert.Equal(new[] { "Alpha", "alpha2", "beta", "gamma" }, table.rows.Select(r => r.GetTextFieldValue(0)));
            // Sorting also reorders the row objects in the hierarchy, so sibling indexes follow
            // the sorted list.
            Assert.Equal(new[] { 0, 1, 2, 3 }, table.rows.Select(r => r.transform.GetSiblingIndex()));

            // "ALPHA" matches both "Alpha" and "alpha2", so the filter ignores case and accepts
            // partial matches. Rows that don't match are deactivated but stay in the rows list.
            table.FilterList(0, "ALPHA");
            Assert.Equal(new[] { true, true, false, false }, table.rows.Select(r => r.gameObject.activeSelf));
            // With no sort columns left, the dates written into column 0 decide the comparison:
            // the 2030 row compares greater than the 2020 row.
            table.sortColumns.Clear();
            table.rows[0].SetTextDate(0, new DateTime(2030, 1, 1));
            table.rows[1].SetTextDate(0, new DateTime(2020, 1, 1));
            Assert.True(table.SortByMultiField(table.rows[0], table.rows[1]) > 0);
            table.Clear();
            Assert.Empty(table.rows);
        }

        [Fact]
        public void GUI2TextFieldManagerReplacesTokensAndFollowsTheLanguage()
        {
            var field = new GameObject("Header").AddComponent<GUI2TextFieldManager>();
            field.SetTokenKey("GUI_MainMenu_CalendarHeader");
            // Passing false stores the token value without redrawing, so the text still shows both
            // raw tokens until a later call passes true.
            field.SetTokenValue("{MONTH}", "March", false);
            Assert.Equal("{MONTH} {YEAR}", field.textField.text);
            field.SetTokenValue("{YEAR}", "2031", true);
            Assert.Equal("March 2031", field.textField.text);

            field.SetKey("GUI_MainMenu_OK");
            field.defaultKey = "GUI_MainMenu_LogOut";
            PosPrefsManager.SetGameplayLanguage("Español");
            // The language change reaches the field only as frames run, so two frames are advanced
            // before the text is checked.
            Engine.Frame(0.1f);
            Engine.Frame(0.1f);
            Assert.Equal("Aceptar", field.textField.text);
            // Resetting uses defaultKey and reads it in the current language, Spanish.
            field.ResetToDefaultKey();
            Assert.Equal("Cerrar sesión", field.textField.text);
            // A key with no translation is shown as written.
            field.SetKey("Harbor Poker Club");
            Assert.Equal("Harbor Poker Club", field.textField.text);
        }

        [Fact]
        public void AvatarManagerStepsThroughAvatarsAndColours()
        {
            // Starts from the default avatar: category Animals, first Cat, every colour channel at
            // 128.
            AvatarManager.ClearAvatarProperties();
            Assert.Equal("Animals", AvatarManager.GetAvatarCategory());
            Assert.Equal("Cat_1", AvatarManager.GetAvatarTexture().name);
            AvatarManager.IncrementSubAvatar();
            Assert.Equal("Cat_2", AvatarManager.GetAvatarTexture().name);
            AvatarManager.IncrementBaseAvatar();
            Assert.Equal("Dog_1", AvatarManager.GetAvatarTexture().name);
            // Dog has only one variant here, so stepping the sub-avatar leaves Dog_1.
            AvatarManager.IncrementSubAvatar();
            Assert.Equal("Dog_1", AvatarManager.GetAvatarTexture().name);
            // Stepping the category back from Animals lands on People and restarts at that
            // category's first avatar.
            AvatarManager.DecrementBaseCategory();
            Assert.Equal("People", AvatarManager.GetAvatarCategory());
            Assert.Equal("Captain_1", AvatarManager.GetAvatarTexture().name);

            Assert.Equal("128", AvatarManager.GetAvatarColorR());
            // Each colour step is 15, so 128 becomes 143.
            AvatarManager.IncrementAvatarColorR();
            Assert.Equal("143", AvatarManager.GetAvatarColorR());
            // Twenty steps of 15 would pass zero: eight steps bring G down to 8 and the ninth
            // would give -7. The channel stops at 0.
            for (var i = 0; i < 20; i++)
                AvatarManager.DecrementAvatarColorG();
            Assert.Equal("0", AvatarManager.GetAvatarColorG());
            // Channels divide by 255 into a Color: R 143, G 0, B 128.
            Assert.Equal(new Color(143 / 255f, 0, 128 / 255f), AvatarManager.GetConvertedAvatarColor());
            Assert.True(AvatarManager.IsAvatarChanged());

            Assert.Equal(new Color(1, 0, 0), AvatarManager.ConvertToColor("255,0,0"));
            // Text that isn't "r,g,b" converts to the same grey as "128,128,128".
            Assert.Equal(AvatarManager.ConvertToColor("128,128,128"), AvatarManager.ConvertToColor("red"));
            Assert.Equal(new Vector2(128, 128), AvatarManager.GetAvatarDim());
        }

        [Fact]
        public void CopyTournamentCopiesEveryField()
        {
            var source = new SYNETOR.Online2.DTO.TournamentDTO { TournamentName = "A", Length = TimeSpan.FromMinutes(90), Location = "Pier" };
            var target = new SYNETOR.Online2.DTO.TournamentDTO();
            new GameObject("Directory").AddComponent<TournamentDirectory>().CopyTournament(source, target);
            Assert.Equal("A", target.TournamentName);
            Assert.Equal(TimeSpan.FromMinutes(90), target.Length);
            Assert.Equal("Pier", target.Location);
        }

        [Fact]
        public void MenuManagerResizesItsLine()
        {
            var menu = new GameObject("Menu").AddComponent<MenuManager>();
            // A linear curve over totalResizeTime of 1 s. Fifteen frames of 1/30 s reach 0.5 s, so
            // both the line and the panel should be at half of menuHeight 200, that is 100.
            menu.resizeCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            menu.totalResizeTime = 1f;
            menu.currentResizeTime = 0f;
            menu.menuHeight = 200f;
            menu.SetOpen(true);
            for (var i = 0; i < 15; i++)
                Engine.Frame(1f / 30f);
            Assert.Equal(100f, menu.lineObj.sizeDelta.y, 0);
            Assert.Equal(100f, menu.panelObj.preferredHeight, 0);
        }

        [Fact]
        public void MRUCacheForgetsTheLeastRecentlyUsed()
        {
            // Holds at most two entries.
            var cache = new MRUCache<string, int>(2);
            cache.Set("a", 1);
            cache.Set("b", 2);
            int value;
            // Reading "a" makes it the most recently used, so adding "c" evicts "b" instead of
            // "a".
            Assert.True(cache.TryGetValue("a", out value));
            cache.Set("c", 3);
            Assert.False(cache.TryGetValue("b", out value));
            Assert.True(cache.TryGetValue("a", out value));
            Assert.Equal(1, value);
            // Setting an existing key replaces its value without evicting anything.
            cache.Set("a", 4);
            Assert.True(cache.TryGetValue("a", out value));
            Assert.Equal(4, value);
        }
    }
}
