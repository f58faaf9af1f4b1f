/*
 * Unit tests that hand moves straight to GoManager.ErrorCheck and check the board, the flags and
 * the printed lines. Load's single Step builds the scene at its end, so no Start or Update runs
 * afterwards in these tests. The assembly attribute runs tests one at a time because they share
 * the engine's statics, GoManager.Instance, the console and white's port.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GoManagerTests
{
    /// <summary>
    /// Builds scene1 as the program does, with what it writes going to the returned writer.
    /// </summary>
    public static StringWriter Load()
    {
        StringWriter output = new StringWriter();
        Console.SetOut(TextWriter.Synchronized(output));
        Engine.Scenes["scene1"] = Scene1.Build;
        Application.LoadLevel("scene1");
        // LoadLevel takes effect only at the end of this Step, which clears the old behaviours and
        // calls Scene1.Build.
        Engine.Step();
        return output;
    }

    public static UIManager UI
    {
        get { return GoManager.Instance.UIManager.GetComponent<UIManager>(); }
    }

    static void Play(params string[] moves)
    {
        foreach (string move in moves)
        {
            GoManager.Instance.InPutIndex = move;
            Assert.False(GoManager.Instance.ErrorCheck(), move);
        }
    }

    static void Rejected(string move, Func<bool> reason)
    {
        Load();
        Play("00000100");
        string board = GoManager.Instance.MapInfo;
        Assert.False(reason());
        GoManager.Instance.InPutIndex = move;
        Assert.True(GoManager.Instance.ErrorCheck());
        Assert.True(reason(), move);
        // A rejected move must leave the board string and both counts at the setup move's two
        // stones.
        Assert.Equal(board, GoManager.Instance.MapInfo);
        Assert.Equal(2, GoManager.Instance.PutStoneList.Count);
        Assert.Equal(2, GoManager.Instance.NumOfStones);
    }

    [Fact]
    public void BadMovesAreRejectedWithTheirReasonAndChangeNothing()
    {
        // The cases are: seven characters, a non-digit, a coordinate of 19, the same point twice,
        // and (1,0), which the setup move already holds.
        Rejected("0201030", () => UI.IsIndexWrong);
        Rejected("0201030x", () => UI.IsIndexWrong);
        Rejected("02011903", () => UI.IsOutOfRange);
        Rejected("02010201", () => UI.IsDupl);
        Rejected("02010100", () => UI.IsDupl);
    }

    [Fact]
    public void ColoursAlternateEveryTwoStones()
    {
        Load();
        Play("00000100", "00010101", "00020102");
        // The moves put white at (0,0) and (1,0), black at (0,1) and (1,1), and white at (0,2) and
        // (1,2). With 19 characters per row, these land at indices 0-1, 19-20 and 38-39.
        Assert.StartsWith("11" + new string('0', 17) + "22" + new string('0', 17) + "1", GoManager.Instance.MapInfo);
        Assert.Equal(6, GoManager.Instance.NumOfStones);
        Assert.False(UI.GameEnd);
    }

    [Fact]
    public void SixInARowWinsForTheSideThatMoved()
    {
        StringWriter output = Load();
        // White fills row 0 from x = 0 to 5 over moves 1, 3 and 5 while black sits on row 5.
        // Tracing the row from (4,0) finds 3, 2, 1, 0 and 5, six stones, which are white's list
        // entries 0, 1, 4, 5, 8 and 9.
        Play("00000100", "00050105", "02000300", "02050305", "04000500");
        Assert.True(UI.WhiteWin);
        Assert.False(UI.BlackWin);
        Assert.True(UI.IsSixMade);
        Assert.True(UI.GameEnd);
        Assert.Equal(6, GoManager.Instance.NowCheckingList.Count);
        foreach (int i in new[] { 0, 1, 4, 5, 8, 9 })
            Assert.Contains(GoManager.Instance.PutStoneList[i], GoManager.Instance.NowCheckingList);
        foreach (string line in new[] { "WHITEWIN shown", "FinCheck: SixMade", "MadeEffect 00,00 shown", "MadeEffect 05,00 shown" })
            Assert.Contains(line, output.ToString());
    }

    [Fact]
    public void SevenInARowIsAnOverline()
    {
        Load();
        // Black's last stone at (4,5) joins x = 0-3 and x = 5-6 on row 5 into seven; white's row 0
        // stones, at even x only, never touch.
        Play("00000002", "00050105", "02000202", "02050305", "04000402", "05050605", "06000602", "04051818");
        Assert.True(UI.BlackWin);
        Assert.True(UI.IsOverSix);
        Assert.False(UI.IsSixMade);
        Assert.Equal(7, GoManager.Instance.NowCheckingList.Count);
    }

    [Fact]
    public void AFullBoardIsADraw()
    {
        StringWriter output = Load();
        // White on the points where (x / 2 + y) % 2 == 0, black on the others: no run of six.
        List<string>[] points = { new List<string>(), new List<string>() };
        for (int y = 0; y < 19; ++y)
            for (int x = 0; x < 19; ++x)
                points[(x / 2 + y) % 2].Add(x.ToString("00") + y.ToString("00"));
        // The colouring gives white 181 points and black 180. Ninety moves each place 360 stones,
        // leaving one point, fewer than the two a move needs, so the last move ends in a draw.
        for (int move = 0; move < 180; ++move)
        {
            Assert.False(UI.GameEnd);
            List<string> side = points[move % 2];
            Play(side[move / 2 * 2] + side[move / 2 * 2 + 1]);
        }
        Assert.True(UI.Draw);
        Assert.True(UI.GameEnd);
        Assert.False(UI.WhiteWin || UI.BlackWin);
        Assert.Contains("DRAW shown", output.ToString());
    }
}
