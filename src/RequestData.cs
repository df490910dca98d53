/*
 * JSON request body: a command such as SAVE or LOAD, plus players.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RequestData {
    public string command;
    public List<PlayerData> players = new List<PlayerData>();
}
