/*
 * End-to-end tests that run the whole scene, either with real player processes or with the test
 * itself holding white's port. RunUntil steps the engine from the test thread, since Engine.Run
 * never returns. After each test, Dispose kills any white or black process still running, so ports
 * and process checks start clean.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class GameTests : IDisposable
{
    /// <summary>
    /// Steps the engine in real time until done or the time is up.
    /// </summary>
    static void RunUntil(Func<bool> done, double seconds)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < seconds)
        {
            Engine.Step();
            Thread.Sleep(20);
        }
    }

    static bool NoPlayers()
    {
        return Process.GetProcessesByName("white").Length + Process.GetProcessesByName("black").Length == 0;
    }

    public void Dispose()
    {
        foreach (string name in new[] { "white", "black" })
            foreach (Process p in Process.GetProcessesByName(name))
                p.Kill();
    }

    [Fact]
    public void AWholeGameRunsToWhitesSixAndUStartsTheNext()
    {
        GoManagerTests.Load();
        Engine.Keys.Enqueue('o');
        // Row-order replies make point i (x = i % 19, y = i / 19) stone i, which ErrorCheck
        // colours white when (i / 2) % 2 == 0. Steps of 20 keep that colour, so points 0, 20, ...,
        // 100, the diagonal from (0,0) to (5,5), become white's six once stones 100 and 101 are
        // down.
        RunUntil(() => GoManagerTests.UI.GameEnd, 150);
        Assert.True(GoManagerTests.UI.WhiteWin);
        Assert.True(GoManagerTests.UI.IsSixMade);
        Assert.Equal(102, GoManager.Instance.NumOfStones);

        GoManager finished = GoManager.Instance;
        Engine.Keys.Enqueue('u');
        // A reload builds a new GoManager whose Awake replaces Instance, so a changed Instance
        // marks the new scene, and UI below reads through it.
        RunUntil(() => GoManager.Instance != finished, 5);
        Assert.NotSame(finished, GoManager.Instance);
        Assert.False(GoManagerTests.UI.GameEnd || GoManagerTests.UI.WhiteWin);
        Assert.Empty(GoManager.Instance.PutStoneList);
        RunUntil(NoPlayers, 5);
        Assert.True(NoPlayers());
    }

    /// <summary>
    /// Holds white's port, so that white.exe cannot listen, and answers white's turn with reply,
    /// or never when it is null.
    /// </summary>
    static StringWriter PlayWhite(string reply)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 8052);
        listener.Start();
        try
        {
            StringWriter output = GoManagerTests.Load();
            Engine.Keys.Enqueue('o');
            TcpClient client = null;
            // The ?? keeps the first accepted client; it becomes non-null once the game connects
            // to white's port.
            RunUntil(() => (client = client ?? (listener.Pending() ? listener.AcceptTcpClient() : null)) != null, 5);
            if (reply != null)
                client.GetStream().Write(Encoding.ASCII.GetBytes(reply), 0, reply.Length);
            RunUntil(() => GoManagerTests.UI.GameEnd, 10);
            return output;
        }
        finally
        {
            listener.Stop();
        }
    }

    [Fact]
    public void ALateReplyLosesOnTime()
    {
        StringWriter output = PlayWhite(null);
        Assert.True(GoManagerTests.UI.BlackWin);
        Assert.Contains("FinCheck: TimeOut", output.ToString());
        RunUntil(NoPlayers, 5);
        Assert.True(NoPlayers());
    }

    [Fact]
    public void ARejectedReplyLosesWithItsReason()
    {
        // Both stones at (0,0) trip ErrorCheck's same-point rule, since the board is still empty
        // when white moves first.
        StringWriter output = PlayWhite("00000000");
        Assert.True(GoManagerTests.UI.BlackWin);
        Assert.False(GoManagerTests.UI.IsTimeOut);
        Assert.Contains("FinCheck: Dupl", output.ToString());
    }

    [Fact]
    public void ALeftoverPlayerIsKilledAtStart()
    {
        Process leftover = Process.Start(Path.Combine(Environment.CurrentDirectory, "white.exe"));
        GoManagerTests.Load();
        Engine.Step();
        Assert.True(leftover.WaitForExit(5000));
    }
}
