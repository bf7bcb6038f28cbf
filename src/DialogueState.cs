using System;
using UnityEngine;

/// <summary>
/// Simple data structure containing information about a dialogueState state (count, seen, etc.)
/// </summary>
[Serializable]
public class DialogueState {
    public string group;
    public string id;
    public bool completed;

    /// <summary>
    /// A new state always starts as not completed.
    /// </summary>
    public DialogueState(string group, string id) {
        this.group = group;
        this.id = id;
        this.completed = false;
    }

    public void Complete() {
        completed = true;
    }

    /// <summary>
    /// Is this dialogueState state valid?
    /// </summary>
    /// <param name="dialogueState"></param>
    public static implicit operator bool(DialogueState dialogueState) {
        // True only when the reference is not null.
        return dialogueState != null;
    }
}
