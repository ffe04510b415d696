// Stand-in for the SmarterHoe mod: the members the plugin finds by name, doing their own work.
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using UnityEngine;

namespace SmarterHoe
{
    public enum CostModeType { Normal, Freebuild }

    [BepInPlugin("com.jubaroo.smarterhoe", "SmarterHoe", "1.0.0")]
    public class Plugin : BaseUnityPlugin
    {
        public static ConfigEntry<bool> _requireCraftingStation = new ConfigEntry<bool> { Value = true };
        public static ConfigEntry<CostModeType> _costMode = new ConfigEntry<CostModeType>();

        public static bool RequireCraftingStation => _requireCraftingStation.Value;
        public static CostModeType CostMode => _costMode.Value;

        // Players whose own mode overrides the global one.
        public static Dictionary<Player, CostModeType> _playerCostModes = new Dictionary<Player, CostModeType>();

        public static CostModeType GetActiveCostMode(Player player, bool forPlacement)
            => _playerCostModes.TryGetValue(player, out var mode) ? mode : CostMode;

        public static bool CheckCraftingStationInRange(string stationName, Player player)
            => player.m_stationsInRange.Contains(stationName);

        // The hoe's tools: each returns whether the player may use it.
        public static bool UseLevelTool(Player player)
            => !_requireCraftingStation.Value || CheckCraftingStationInRange("$piece_stonecutter", player);

        public static bool UsePaveTool(Player player)
            => !_requireCraftingStation.Value || CheckCraftingStationInRange("$piece_stonecutter", player);
    }
}

namespace SmarterHoe.CustomPieces
{
    public static class CustomPieceManager
    {
        public static bool IsTerrainToolPiece(Piece piece, GameObject prefab)
            => piece.m_name == "$piece_smarterhoe_level" || piece.m_name == "$piece_smarterhoe_pave";
    }
}
