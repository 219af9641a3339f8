// Stand-in for the NativeShare plugin: Share() opens no share sheet; it records what would be shared.
using System.Collections.Generic;
using UnityEngine;

public class NativeShare
{
    /// <summary>Stand-in only: every share asked for since the last reset.</summary>
    public static readonly List<NativeShare> Shared = new List<NativeShare>();
    static NativeShare() { StandIn.OnReset += () => Shared.Clear(); }

    public readonly List<string> Files = new List<string>();
    public string Subject { get; private set; } = "";
    public string Text { get; private set; } = "";

    public NativeShare AddFile(string filePath, string mime = null) { Files.Add(filePath); return this; }
    public NativeShare SetSubject(string subject) { Subject = subject ?? ""; return this; }
    public NativeShare SetText(string text) { Text = text ?? ""; return this; }
    public void Share() => Shared.Add(this);
}
