// The host's part: the mod loader starts SmarterHoe, then the plugin; then a player plays.
using System;
using UnityEngine;

new GameObject().AddComponent<SmarterHoe.Plugin>();
new GameObject().AddComponent<SmarterHoeUnlocks>();

var player = new Player();
var piece = new Piece { m_name = "$piece_smarterhoe_level", m_craftingStation = new CraftingStation { m_name = "$piece_stonecutter" } };
void Play()
{
    Console.WriteLine($"level tool: {SmarterHoe.Plugin.UseLevelTool(player)}");
    Console.WriteLine($"pave tool: {SmarterHoe.Plugin.UsePaveTool(player)}");
    Console.WriteLine($"recipe check: {player.HaveRequirements(piece, Player.RequirementMode.CanBuild)}");
}
Play();
player.AddKnownStation(piece.m_craftingStation);
Console.WriteLine("The player unlocks the stonecutter.");
Play();
