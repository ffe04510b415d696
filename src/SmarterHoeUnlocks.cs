using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using BepInEx;
using HarmonyLib;
using Jotunn.Utils;
using UnityEngine;

[BepInPlugin("com.example.smarterhoeunlocks", "SmarterHoe Unlocks", "1.2.0")]
[BepInDependency("com.jubaroo.smarterhoe", BepInDependency.DependencyFlags.HardDependency)] // if missing, back off!
[BepInDependency("com.jotunn.jotunn")]
[NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.Minor)]
public sealed class SmarterHoeUnlocks : BaseUnityPlugin
{
    private static readonly FieldInfo KnownStations =
        AccessTools.Field(typeof(Player), "m_knownStations");

    private const string Stonecutter = "$piece_stonecutter";

    // SmarterHoe's terrain-tool piece check.
    private static Func<Piece, GameObject, bool> isTerrainTool;

    // SmarterHoe's cost-mode getters.
    private static MethodInfo activeCostMode;
    private static MethodInfo globalCostMode;

    // SmarterHoe's RequireCraftingStation config entry and its value getter.
    private static FieldInfo requireField;
    private static MethodInfo requireValue;

    private void Awake()
    {
        var controller     = AccessTools.TypeByName("SmarterHoe.Plugin");
        var pieceManager   = AccessTools.TypeByName("SmarterHoe.CustomPieces.CustomPieceManager");
        var requireGetter  = controller == null ? null
            : AccessTools.PropertyGetter(controller, "RequireCraftingStation");
        var checkInRange   = controller == null ? null
            : AccessTools.Method(controller, "CheckCraftingStationInRange");
        var terrainToolMethod = pieceManager == null ? null
            : AccessTools.Method(pieceManager, "IsTerrainToolPiece");
        activeCostMode     = controller == null ? null
            : AccessTools.Method(controller, "GetActiveCostMode");
        globalCostMode     = controller == null ? null
            : AccessTools.PropertyGetter(controller, "CostMode");
        var hasRequirements = AccessTools.Method(typeof(Player), "HaveRequirements",
            new[] { typeof(Piece), typeof(Player.RequirementMode) });
        requireField       = controller == null ? null
            : AccessTools.Field(controller, "_requireCraftingStation");
        requireValue       = AccessTools.PropertyGetter(typeof(BepInEx.Configuration.ConfigEntry<bool>), "Value");

        // Everything that reads the setting and then checks range. A future
        // SmarterHoe hoe added the same way gets the same treatment.
        var tools = controller == null || requireField == null || checkInRange == null ? new List<MethodInfo>()
            : AccessTools.GetDeclaredMethods(controller).Where(
                m => m != checkInRange && ReadsSettingThenChecks(m, checkInRange)).ToList();

        // Every lookup is checked before the first Patch call, so a partial match patches nothing.
        if (KnownStations == null || requireField == null || tools.Count == 0 || requireGetter == null
            || checkInRange == null || terrainToolMethod == null || activeCostMode == null
            || globalCostMode == null || hasRequirements == null)
        {
            Logger.LogError("SmarterHoe methods not found (new SmarterHoe version?). "
                          + "Nothing patched; SmarterHoe keeps its own range checks.");
            return;
        }

        isTerrainTool = AccessTools.MethodDelegate<Func<Piece, GameObject, bool>>(
            terrainToolMethod, null, true);

        var harmony = new Harmony("com.example.smarterhoeunlocks");
        harmony.Patch(requireGetter,
            postfix: new HarmonyMethod(typeof(SmarterHoeUnlocks), nameof(NoRangeCheck)));
        harmony.Patch(checkInRange,
            prefix: new HarmonyMethod(typeof(SmarterHoeUnlocks), nameof(StationUnlocked)));
        // For recipe checks.
        harmony.Patch(hasRequirements,
            postfix: new HarmonyMethod(typeof(SmarterHoeUnlocks), nameof(PieceStationUnlocked)));
        foreach (var method in tools)
            harmony.Patch(method, transpiler: new HarmonyMethod(typeof(SmarterHoeUnlocks), nameof(AlwaysCheck)));

        Logger.LogInfo($"SmarterHoe station checks now need the station unlocked, never nearby "
                     + $"({tools.Count} tools: {string.Join(", ", tools.Select(m => m.Name))}).");
    }

    // True when the method reads SmarterHoe's setting and conditions the
    // station check on it.
    private static bool ReadsSettingThenChecks(MethodInfo method, MethodInfo checkInRange)
    {
        try
        {
            // Any failure reading a method body counts as no match, so that method is simply not
            // patched.
            var instructions = PatchProcessor.GetOriginalInstructions(method);
            return instructions.Any(c => c.LoadsField(requireField))
                && instructions.Any(c => c.Calls(checkInRange));
        }
        catch { return false; }
    }

    // Replaces each 'read setting; get its value' pair with a constant true,
    // so whatever the player's RequireCraftingStation is set to, the station
    // check below is simply what runs. The declared type already says the
    // value is a bool, so there is no need to type-check from IL.
    private static IEnumerable<CodeInstruction> AlwaysCheck(IEnumerable<CodeInstruction> instructions)
    {
        var list = instructions.ToList();
        // The loop stops one short of the end, so list[i + 1] is always in range.
        for (var i = 0; i < list.Count - 1; i++)
        {
            if (!list[i].LoadsField(requireField) || !list[i + 1].Calls(requireValue)) continue;
            // Opcodes are changed in place rather than swapping instructions, so labels and
            // exception blocks on the field load stay attached. The load now pushes 1, meaning
            // true, and the getter call does nothing.
            list[i].opcode = OpCodes.Ldc_I4_1;
            list[i].operand = null;
            list[i + 1].opcode = OpCodes.Nop;
            list[i + 1].operand = null;
        }
        return list;
    }

    // True when the player has unlocked the station; only the stonecutter is checked.
    private static bool Knows(Player player, string station)
    {
        // When no station is named, there is nothing to unlock.
        if (string.IsNullOrEmpty(station)) return true;
        // Names are compared with the leading "$", so "piece_stonecutter" becomes
        // "$piece_stonecutter".
        var name = station.StartsWith("$") ? station : "$" + station;
        if (name != Stonecutter) return true;
        // A missing or differently typed field counts as not unlocked.
        return KnownStations.GetValue(player) is Dictionary<string, int> stations
            && stations.ContainsKey(name);
    }

    /// <summary>
    /// The mode is compared by name, so SmarterHoe's enum type need not be referenced. A null mode
    /// is never free-build.
    /// </summary>
    private static bool IsFreebuild(object mode) => mode != null && mode.ToString() == "Freebuild";

    // Reports the setting as off.
    private static void NoRangeCheck(ref bool __result)
    {
        // This getter now reports off to any reader. The tools found in Awake have their own read
        // replaced with true, so they still run the station check.
        __result = false;
    }

    // The station must be unlocked. Returns false
    // to skip the original range check entirely.
    private static bool StationUnlocked(string stationName, Player player, ref bool __result)
    {
        // Every early exit below leaves the result true, meaning allowed. Only a missing
        // stonecutter sets it false.
        __result = true;
        if (player == null || player.NoCostCheat()
            || IsFreebuild(activeCostMode.Invoke(null, new object[] { player, false }))) return false;
        if (Knows(player, stationName)) return false;
        // stationName is non-empty here, since Knows returns true for null or empty.
        var name = stationName.StartsWith("$") ? stationName : "$" + stationName;
        player.Message(MessageHud.MessageType.Center, "$msg_missingstation: " + name);
        __result = false;
        return false;
    }

    private static void PieceStationUnlocked(Player __instance, Piece piece, ref bool __result)
    {
        // This only narrows a passing result and never turns false into true. Pieces without a
        // station are left alone.
        if (!__result || piece == null || piece.m_craftingStation == null) return;
        if (Knows(__instance, piece.m_craftingStation.m_name)) return;
        // Only terrain-tool pieces are held back here. Other pieces keep the game's own recipe
        // outcome.
        if (!isTerrainTool(piece, null)) return;
        if (__instance.NoCostCheat()
            || IsFreebuild(activeCostMode.Invoke(null, new object[] { __instance, false }))) return;
        __result = false;
    }
}
