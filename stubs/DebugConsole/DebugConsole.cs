// Stand-in for the in-game debug console plugin (test builds only): named commands, and the console text.
using System;
using System.Collections.Generic;
using UnityEngine;

public class DebugConsole : MonoBehaviour
{
    private readonly Dictionary<string, Action> _commands = new Dictionary<string, Action>();

    public string Text { get; set; } = "";

    public void AddCommand(string name, Action command)
    {
        _commands[name] = command;
    }
}
