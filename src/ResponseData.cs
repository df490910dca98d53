/*
 * Server JSON reply; error 0 counts as success, and players carry location ids.
 */
using System;
using UnityEngine;

[Serializable]
public class ResponseData {
    public int error;
    public string description;
    public PlayerData[] players;
}
