/*
 * Prints what the screen shows now: the active objects with their texts, fields, toggles,
 * sliders, dropdowns and pictures, indented by the hierarchy, then what the IMGUI layers drew.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Examples.Player
{
    public static class ScreenText
    {
        /// <summary>
        /// Prints the whole screen, or with a name only the objects of that name and what they hold.
        /// </summary>
        public static void Print(string name)
        {
            Console.WriteLine("== " + Engine.SceneName);
            bool leaf;
            foreach (var root in Engine.GameObjects.Where(g => g.activeInHierarchy && (name.Length == 0 ? g.transform.parent == null : g.name == name)))
                foreach (var line in Lines(root, 0, out leaf))
                    Console.WriteLine(line);
            foreach (var drawn in name.Length == 0 || name == "gui" ? Engine.Drawn : Enumerable.Empty<KeyValuePair<Rect, string>>())
                Console.WriteLine("[gui] " + drawn.Key + " " + drawn.Value.Replace("\n", " / "));
        }

        /// <summary>
        /// The lines of an object and its active children; leaf is true when it showed no child.
        /// </summary>
        private static List<string> Lines(GameObject go, int depth, out bool leaf)
        {
            var lines = new List<string>();
            var leaves = new List<string>();
            var allLeaves = true;
            foreach (Transform child in go.transform)
            {
                if (!child.gameObject.activeInHierarchy)
                    continue;
                bool childLeaf;
                var childLines = Lines(child.gameObject, depth + 1, out childLeaf);
                lines.AddRange(childLines);
                if (childLines.Count > 0)
                {
                    allLeaves &= childLeaf;
                    leaves.Add(childLines[0].Trim());
                }
            }
            var shown = Shown(go);
            var head = new string(' ', depth * 2) + go.name + (shown == null ? "" : " " + shown);
            leaf = lines.Count == 0;
            // A few leaf children go on their parent's line.
            if (lines.Count > 0 && lines.Count <= 4 && allLeaves)
                return new List<string> { head + ": " + string.Join(", ", leaves) };
            if (shown != null || lines.Count > 0)
                lines.Insert(0, head);
            return lines;
        }

        private static string Shown(GameObject go)
        {
            var parts = new List<string>();
            var text = go.GetComponent<Text>();
            if (text != null && text.enabled && text.text.Length > 0)
                parts.Add("\"" + text.text.Replace("\n", " / ") + "\"");
            var field = go.GetComponent<InputField>();
            if (field != null)
                parts.Add("[" + (go.name.Contains("Password") ? new string('*', field.text.Length) : field.text) + "]");
            var toggle = go.GetComponent<Toggle>();
            if (toggle != null)
                parts.Add(toggle.isOn ? "[x]" : "[ ]");
            var slider = go.GetComponent<Slider>();
            if (slider != null)
                parts.Add("<" + slider.value.ToString("0.##", CultureInfo.InvariantCulture) + ">");
            var dropdown = go.GetComponent<Dropdown>();
            if (dropdown != null)
                parts.Add("{" + string.Join("|", dropdown.options.Select((o, i) => i == dropdown.value ? "*" + o.text : o.text)) + "}");
            // A card of the board is face up when it has turned back to no rotation.
            if (go.GetComponent<CardFrontInit>() != null)
            {
                var turn = go.transform.localRotation.eulerAngles.z;
                parts.Add(turn < 1f ? "(face up)" : Math.Abs(turn - 180f) < 1f ? "(face down)" : "(turning)");
            }
            var picture = go.GetComponent<RawImage>();
            if (picture != null && picture.texture != null)
                parts.Add("(" + picture.texture.name + ")");
            var sound = go.GetComponent<AudioSource>();
            if (sound != null && sound.LastPlayed != null)
                parts.Add("(played " + sound.LastPlayed + ")");
            var image = go.GetComponent<Image>();
            if (image != null && image.enabled && image.sprite != null)
                parts.Add("(" + image.sprite.name + ")");
            return parts.Count == 0 ? null : string.Join(" ", parts);
        }
    }
}
