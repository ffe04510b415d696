// Stand-in for the game: only what the plugin, SmarterHoe's stand-in and the host call.
using System;
using System.Collections.Generic;

public class CraftingStation
{
    public string m_name;
}

public class Piece
{
    public string m_name;
    public CraftingStation m_craftingStation;
}

public class MessageHud
{
    public enum MessageType { Center }
}

public class Player
{
    public enum RequirementMode { CanBuild }

    private readonly Dictionary<string, int> m_knownStations = new Dictionary<string, int>();
    public bool m_noPlacementCost;
    // Names of the stations within the player's reach.
    public readonly HashSet<string> m_stationsInRange = new HashSet<string>();

    public void AddKnownStation(CraftingStation station) => m_knownStations[station.m_name] = 1;

    public bool NoCostCheat() => m_noPlacementCost;

    // The game's recipe check; this stand-in has no recipes, so every piece passes.
    public bool HaveRequirements(Piece piece, RequirementMode mode) => true;

    public void Message(MessageHud.MessageType type, string msg) => Console.WriteLine($"[{type}] {msg}");
}
