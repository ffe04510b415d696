/*
 * Tests for SmarterHoe's rule that terrain tools need the stonecutter unlocked. A static
 * constructor sends the console into one buffer and loads the Plugin and SmarterHoeUnlocks
 * components once, before any test runs. The tests then call the plugin's tool checks, its station
 * check and the player's recipe check. Each test reads what reached the screen through Shown.
 * Tests that change a shared setting put it back in a finally block.
 */
using System;
using System.IO;
using SmarterHoe;
using UnityEngine;
using Xunit;

// One class: the tests share SmarterHoe's static settings.
public class SmarterHoeUnlocksTests
{
    /// <summary>
    /// Matched with Contains, so other output around this text still passes.
    /// </summary>
    private const string Missing = "[Center] $msg_missingstation: $piece_stonecutter";
    private const Player.RequirementMode CanBuild = Player.RequirementMode.CanBuild;
    /// <summary>
    /// Holds all console output from the static constructor on; xUnit runs the tests of one class
    /// one at a time, so captures don't interleave.
    /// </summary>
    private static readonly StringWriter Output = new StringWriter();
    private static readonly string LoadLog;
    private static readonly CraftingStation Stonecutter = new CraftingStation { m_name = "$piece_stonecutter" };

    /// <summary>
    /// SetOut must run before the components are added, or their load messages would miss the
    /// buffer; LoadLog is copied before any Shown call clears it.
    /// </summary>
    static SmarterHoeUnlocksTests()
    {
        Console.SetOut(Output);
        new GameObject().AddComponent<Plugin>();
        new GameObject().AddComponent<SmarterHoeUnlocks>();
        LoadLog = Output.ToString();
    }

    /// <summary>
    /// A fresh player who knows only the stonecutter.
    /// </summary>
    private static Player Unlocked()
    {
        var player = new Player();
        player.AddKnownStation(Stonecutter);
        return player;
    }

    /// <summary>
    /// The station may be null, which the last test uses.
    /// </summary>
    private static Piece TerrainTool(CraftingStation station)
        => new Piece { m_name = "$piece_smarterhoe_level", m_craftingStation = station };

    // What the screen shows while the action runs.
    private static string Shown(Action action)
    {
        // Clearing first makes the result hold only this action's output.
        Output.GetStringBuilder().Clear();
        action();
        return Output.ToString();
    }

    private static void InFreebuild(Action action)
    {
        // The finally restores Normal, so tests that run later see the default cost mode.
        Plugin._costMode.Value = CostModeType.Freebuild;
        try { action(); }
        finally { Plugin._costMode.Value = CostModeType.Normal; }
    }

    [Fact]
    public void LoadLogNamesBothTools() => Assert.Contains("(2 tools: UseLevelTool, UsePaveTool)", LoadLog);

    [Fact]
    public void RequireCraftingStationReadsOffWhileItsEntryIsOn()
    {
        Assert.True(Plugin._requireCraftingStation.Value);
        Assert.False(Plugin.RequireCraftingStation);
    }

    [Fact]
    public void ToolsNeedTheStonecutterUnlockedEvenWithTheSettingOff()
    {
        // Restored to true, the value the test at the top of the class expects.
        Plugin._requireCraftingStation.Value = false;
        try
        {
            foreach (var tool in new Func<Player, bool>[] { Plugin.UseLevelTool, Plugin.UsePaveTool })
            {
                // A new player has not unlocked the stonecutter, so the tool is refused and the
                // missing-station text is shown.
                Assert.Contains(Missing, Shown(() => Assert.False(tool(new Player()))));
                Assert.True(tool(Unlocked()));
            }
        }
        finally { Plugin._requireCraftingStation.Value = true; }
    }

    [Fact]
    public void RecipeCheckFailsForTerrainToolsUntilTheStonecutterIsUnlocked()
    {
        var player = new Player();
        Assert.False(player.HaveRequirements(TerrainTool(Stonecutter), CanBuild));
        player.AddKnownStation(Stonecutter);
        Assert.True(player.HaveRequirements(TerrainTool(Stonecutter), CanBuild));
    }

    [Fact]
    public void StationCheckFreePasses()
    {
        // Four free passes: no player, no placement cost, global Freebuild, and a per-player
        // Freebuild override.
        Assert.True(Plugin.CheckCraftingStationInRange("$piece_stonecutter", null));
        Assert.True(Plugin.CheckCraftingStationInRange("$piece_stonecutter", new Player { m_noPlacementCost = true }));
        InFreebuild(() => Assert.True(Plugin.CheckCraftingStationInRange("$piece_stonecutter", new Player())));
        var overridden = new Player();
        Plugin._playerCostModes[overridden] = CostModeType.Freebuild;
        Assert.True(Plugin.CheckCraftingStationInRange("$piece_stonecutter", overridden));
    }

    [Fact]
    public void StationCheckNames()
    {
        // A name without the leading $ still counts as the stonecutter, and the message shows the
        // $ form.
        Assert.Contains(Missing, Shown(() => Assert.False(Plugin.CheckCraftingStationInRange("piece_stonecutter", new Player()))));
        Assert.True(Plugin.CheckCraftingStationInRange("piece_stonecutter", Unlocked()));
        // Other stations pass even for a player who has unlocked nothing.
        Assert.True(Plugin.CheckCraftingStationInRange("$piece_workbench", new Player()));
    }

    [Fact]
    public void RecipeCheckHoldsBackOnlyTerrainToolsWithNoFreePass()
    {
        var player = new Player();
        Assert.False(player.HaveRequirements(TerrainTool(Stonecutter), CanBuild));
        // Only the terrain tool is held back: another piece at the stonecutter passes, as does a
        // terrain tool with no station.
        Assert.True(player.HaveRequirements(new Piece { m_name = "$piece_forge", m_craftingStation = Stonecutter }, CanBuild));
        Assert.True(player.HaveRequirements(TerrainTool(null), CanBuild));
        Assert.True(new Player { m_noPlacementCost = true }.HaveRequirements(TerrainTool(Stonecutter), CanBuild));
        InFreebuild(() => Assert.True(player.HaveRequirements(TerrainTool(Stonecutter), CanBuild)));
    }
}
