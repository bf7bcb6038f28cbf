/*
 * Groups dialogue entries by id from a flat list of JSON children and returns them as lists,
 * choosing a random variation per entry when asked for lists.
 */
using UnityEngine;
using System.Collections.Generic;
using Malee.Hive.Linq;
using SimpleJSON;

public class DialogueGroup {
    public readonly string name;
    private Dictionary<string, List<DialogueEntry>> entryDictionary;

    public DialogueGroup(JSONNode json, List<JSONNode> children) {
        name = (string)json["group"];
        entryDictionary = new Dictionary<string, List<DialogueEntry>>();
        // A child with a null or empty id is attached as a variation of the most recent entry;
        // before any entry exists it is dropped.
        DialogueEntry last = null;
        for (int i = 0; i < children.Count; i++) {
            JSONNode node = children[i];
            // GetEntries creates the list on first sight, so several children with the same id
            // become several entries under it.
            List<DialogueEntry> entries = GetEntries((string)node["id"]);
            if (entries != null) {
                entries.Add(last = new DialogueEntry(node, this));
            } else if (last != null) {
                last.AddVariation(node);
            }
        }
    }

    public bool HasList(string id) {
        if (!string.IsNullOrEmpty(id)) {
            return entryDictionary.ContainsKey(id);
        }
        // With no id, reports whether any list exists at all.
        return entryDictionary.Count > 0;
    }

    public List<DialogueData> GetList(string id) {
        if (!string.IsNullOrEmpty(id)) {
            // An unknown id gets an empty list stored by GetEntries, so the result is empty and
            // HasList returns true for that id afterwards.
            return GetDialogueData(GetEntries(id));
        }
        return entryDictionary.Values.SelectMany(t => GetDialogueData(t));
    }

    public List<DialogueData> GetAll() {
        // Flattens every entry's variations, which include the entry itself, so nothing is picked
        // at random here.
        return entryDictionary.Values.SelectMany(t => t.SelectMany(e => e.variations));
    }

    private List<DialogueData> GetDialogueData(List<DialogueEntry> entries) {
        return entries.Select(
            t => t.HasVariations ? t.RandomVariation() : t
        );
    }

    private List<DialogueEntry> GetEntries(string id) {
        if (string.IsNullOrEmpty(id)) {
            return null;
        }
        List<DialogueEntry> result;
        if (entryDictionary.TryGetValue(id, out result) == false) {
            entryDictionary[id] = result = new List<DialogueEntry>();
        }
        return result;
    }
}
