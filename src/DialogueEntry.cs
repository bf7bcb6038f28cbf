/*
 * Dialogue line that also keeps alternative wordings and hands one back at random, avoiding the
 * previous pick.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using SimpleJSON;

public class DialogueEntry : DialogueData {
    public List<DialogueData> variations { get; private set; }
    /// <summary>
    /// The entry itself is always the first variation, so more than one means alternatives exist.
    /// </summary>
    public bool HasVariations { get { return variations.Count > 1; } }
	private int lastVariation;


    /// <summary>
    /// Initializes a new instance of <see cref="DialogueEntry"/>, deserializing
    /// from a <see cref="JSONData"/> 
    /// </summary>
    /// <param name="json">json data</param>
    public DialogueEntry(JSONNode json, DialogueGroup group) : base(json, group) {
        variations = new List<DialogueData>();
        variations.Add(this);
		lastVariation = -1;
    }

    public void AddVariation(JSONNode json) {
        variations.Add(new DialogueData(json, this));
    }

	public DialogueData RandomVariation() {
        if (lastVariation < 0) {
            // The first pick is uniform over all variations, since the integer Range excludes its
            // maximum.
            lastVariation = UnityEngine.Random.Range(0, variations.Count);
        }   else {
            // Later picks step forward by at least 1 and at most Count - 2 modulo Count, so with
            // two or more variations the previous choice never repeats; with 3 the step is always
            // 1, cycling 0, 1, 2.
            int random = Mathf.Max(1, UnityEngine.Random.Range(1, variations.Count - 1));
            lastVariation = (lastVariation + random) % variations.Count;
        }

		return variations[lastVariation];
	}
}
