/*
 * Runs a match between two external player programs, white.exe and black.exe, with white moving
 * first. The TurnLoop coroutine starts each program on its first turn, sets turn and signals wh.
 * CommThread, a background thread, then connects to that player's local port, sends GoManager's
 * board text plus the last accepted move, and stores the reply in rcvmsg before raising rcv. The
 * coroutine waits about five seconds for a reply and hands it to GoManager for checking. On
 * silence or a rejected move it kills both programs and sets a winner through UIManager.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using System.Diagnostics;
using UnityEngine.UI;
using System.Text;
using Process = System.Diagnostics.Process;
using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;

public class SixGoServer : MonoBehaviour
{
    /// <summary>
    /// Scene object whose UIManager component receives the win and reason flags and shows the
    /// result.
    /// </summary>
    public GameObject UIMANAGER;
    /// <summary>
    /// Each player process is started once, on that side's first turn, and stays running between
    /// turns until the match ends.
    /// </summary>
    private Process _whiteprocess;
    private Process _blackprocess;

    /// <summary>
    /// True for the current turn only when GoManager.ErrorCheck returned false for the reply.
    /// </summary>
    bool accepted = false;
    /// <summary>
    /// Keeps a second O press from starting another thread and coroutine.
    /// </summary>
    bool start=false;
    private TcpListener tcpListener;
    private Thread commThread;
    private TcpClient connectedTcpClient;

    /// <summary>
    /// Auto-reset handle: each Set releases CommThread from one WaitOne, and the handle then closes
    /// again by itself.
    /// </summary>
    private EventWaitHandle wh = new AutoResetEvent(false);
    /// <summary>
    /// Written by CommThread and polled by TurnLoop; it is cleared before each turn.
    /// </summary>
    private bool rcv = false;
    private int turn = 0; //0 : 양쪽 다 안 함, 1: 화이트, 2: 블랙
    /// <summary>
    /// Stays null until a reply is read, so null after the wait means the player did not answer in
    /// time.
    /// </summary>
    private string rcvmsg = null;
    /// <summary>
    /// Appended to the board text sent to each player. This initial value goes with white's first
    /// request; after that it holds the last accepted reply, so each side receives the opponent's
    /// move.
    /// </summary>
    private string prev_stone = "99999999";
    /// <summary>
    /// Kills any running process named black or white, so programs left over from an earlier run
    /// are gone before a match starts. The U restart in Update does the same sweep.
    /// </summary>
    void Start()
    {
        Process[] processes = Process.GetProcesses();
        foreach (Process p in processes)
        {
            if (p.ProcessName == "black" || p.ProcessName == "white")
            {
                p.Kill();
            }
        }
    }

    /// <summary>
    /// Alternates pp between 0 (white) and 1 (black) for the whole match. An accepted black move
    /// resets pp so the loop starts over. It ends when GameEnd is set or after a rejected black
    /// move, when pp climbs to 2.
    /// </summary>
    IEnumerator TurnLoop()
    {
        bool black_init = false, white_init = false;
        for (int pp=0; pp<2; ++pp) // 0: white 1: black
        {
            // GameEnd is set by UIManager.WinCheck, which also runs after a timeout or a rejected
            // move below, so the loop stops on its next pass.
            if (UIMANAGER.GetComponent<UIManager>().GameEnd)
                break;
            // Clears the previous turn's reply, so a stale message is never taken as this player's
            // move.
            accepted = false;
            rcv = false;
            rcvmsg = null;
            if (pp%2==0)
            {
                if (!white_init)
                {
                    ProcessStartInfo pStartInfo = new ProcessStartInfo();
                    pStartInfo.CreateNoWindow = true;
                    pStartInfo.UseShellExecute = false;
                    _whiteprocess = new Process();
                    pStartInfo.FileName = System.Environment.CurrentDirectory + "\\\\white.exe";
                    _whiteprocess.StartInfo = pStartInfo;
                    _whiteprocess.Start();
                    white_init = true;
                }
                // turn must be set before wh.Set, because CommThread reads turn as soon as it
                // wakes to choose the port.
                turn = 1;
                wh.Set();
                UnityEngine.Debug.Log("White turn");
            }
            else
            {
                if (!black_init)
                {
                    ProcessStartInfo pStartInfo = new ProcessStartInfo();
                    pStartInfo.CreateNoWindow = true;
                    pStartInfo.UseShellExecute = false;
                    _blackprocess = new Process();
                    pStartInfo.FileName = System.Environment.CurrentDirectory + "\\\\black.exe";
                    _blackprocess.StartInfo = pStartInfo;
                    _blackprocess.Start();
                    black_init = true;
                }
                turn = 2;
                wh.Set();
                UnityEngine.Debug.Log("Black turn");
            }
            // Checks rcv, then waits one real-time second, five times; Time.timeScale has no
            // effect on this wait. A reply read at 2.3 s is seen at the 3 s check. A reply that
            // arrives between 4 s and 5 s is never seen by this loop, but rcvmsg is already set,
            // so the null test below still accepts it.
            for (int k = 0; k < 5; ++k)
            {
                if (rcv)
                    break;
                yield return new WaitForSecondsRealtime(1);
            }

            // No reply came within the window. Both programs are killed. On white's first turn
            // _blackprocess is still null, and the empty catch absorbs that failure as well.
            if (rcvmsg == null)
            {
                try
                {
                    _whiteprocess.Kill();
                }
                catch
                {

                }

                try
                {
                    _blackprocess.Kill();
                }
                catch
                {

                }
                // Abort stops CommThread even while it is blocked in Connect or ReadReply.
                commThread.Abort();
                UIMANAGER.GetComponent<UIManager>().IsTimeOut = true;
                // Example: with a PutStoneList count of 0 or 1, the expression gives 0 and
                // BlackWin is set. With 2 or 3 it gives 1 and WhiteWin is set. With 4 or 5,
                // BlackWin is set again.
                if (GoManager.Instance.PutStoneList.Count / 2 % 2 == 0)//내 차례에 응답이 없으면 상대 승리
                    UIMANAGER.GetComponent<UIManager>().BlackWin = true;
                else
                    UIMANAGER.GetComponent<UIManager>().WhiteWin = true;
                // _FinCheck shows the TimeOut sprite because IsTimeOut was just set. WinCheck
                // shows the banner and sets GameEnd.
                UIMANAGER.GetComponent<UIManager>()._FinCheck();
                UIMANAGER.GetComponent<UIManager>().WinCheck();
            }
            else
            {
                GoManager.Instance.InPutIndex = rcvmsg;
                UnityEngine.Debug.Log(rcvmsg.Length);
                // The reply is handed to GoManager as the move input, and accepted is set only
                // when ErrorCheck accepts it.
                if (!GoManager.Instance.ErrorCheck())
                {
                    accepted = true;
                }
            // A rejected move ends the game as a timeout does, showing the reason GoManager set,
            // and the side to move loses.
            if (!accepted&&rcvmsg!=null)
            {
                    try
                    {
                        _whiteprocess.Kill();
                    }
                    catch
                    {

                    }

                    try
                    {
                        _blackprocess.Kill();
                    }
                    catch
                    {

                    }
                    commThread.Abort();
                    if (GoManager.Instance.PutStoneList.Count / 2 % 2 == 0)
                        UIMANAGER.GetComponent<UIManager>().BlackWin = true;
                    else
                        UIMANAGER.GetComponent<UIManager>().WhiteWin = true;
                    UIMANAGER.GetComponent<UIManager>()._FinCheck();
                    UIMANAGER.GetComponent<UIManager>().WinCheck();

                }
                // An accepted white move becomes the prev_stone sent to black.
                if (pp==0 && accepted)
                {
                    prev_stone = rcvmsg;
                }
                if (pp==1 && accepted)
                {
                    prev_stone = rcvmsg;
                    // Setting pp to -1 lets the loop's ++pp bring it back to 0, so white moves
                    // next.
                    pp = -1;
                }
            }
        }
    }

    /// <summary>
    /// O starts the match once. After either win flag is set, U kills both player programs and
    /// reloads scene1 for a new match.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.O) && start == false)
        {
            UIMANAGER.GetComponent<UIManager>().StartMark.SetActive(false);
            start = true;
            // A background thread does not keep the application alive when it quits.
            commThread = new Thread(new ThreadStart(CommThread));
            commThread.IsBackground = true;
            commThread.Start();
            StartCoroutine(TurnLoop());
            // ProcessStart turns on UIManager's per-step drawing in FixedUpdate.
            GoManager.Instance.ProcessStart = true;
        }
        if (GoManager.Instance.UIManager.GetComponent<UIManager>().BlackWin || GoManager.Instance.UIManager.GetComponent<UIManager>().WhiteWin)
        {
            if (Input.GetKeyDown(KeyCode.U))
            {
                Process[] processes = Process.GetProcesses();
                foreach (Process p in processes)
                {
                    if (p.ProcessName == "black" || p.ProcessName == "white")
                    {
                        p.Kill();
                    }
                }
                Application.LoadLevel("scene1");
            }
        }
        if (GoManager.Instance.ProcessStart)
        {
        }
    }
    /// <summary>
    /// A player that was just started may not be listening yet, so the connect is tried again every
    /// 100 ms until it accepts. TurnLoop's time limit still ends a player that never listens.
    /// </summary>
    TcpClient Connect(int port)
    {
        while (true)
        {
            try
            {
                // The loop only leaves through a successful connect, or when commThread.Abort
                // stops the thread.
                return new TcpClient("127.0.0.1", port);
            }
            catch (SocketException)
            {
                Thread.Sleep(100);
            }
        }
    }

    /// <summary>
    /// Reads until the 8 characters of a move have come or the player closes, at most the buffer's
    /// 1024 bytes, so a reply split across packets is read whole. Returns the count read.
    /// </summary>
    int ReadReply(NetworkStream stream, byte[] buffer)
    {
        int bytes = 0;
        // n starts at 1 so the first read always runs. Example: reads returning 5 and then 3 leave
        // bytes at 8 and stop. A read returning 0, because the player closed, stops the loop with
        // what was read. One read can return more than 8 bytes, up to 1024.
        for (int n = 1; bytes < 8 && n > 0; bytes += n)
            n = stream.Read(buffer, bytes, buffer.Length - bytes);
        return bytes;
    }

    /// <summary>
    /// Serves one request per signal. When turn is 0 it blocks on wh. If it wakes while turn is
    /// still 0, neither branch runs and it waits again.
    /// </summary>
    void CommThread()
    {
        while(true)
        {
            if (turn == 0) wh.WaitOne();
            if (turn == 1)
            {
                // White listens on local port 8052 and black on 8053. The request is
                // GoManager.MapInfo followed by prev_stone, encoded as ASCII.
                TcpClient client = Connect(8052);
                // Closing the client closes its stream too, so the socket is released even when a
                // write or read fails.
                try
                {
                    string m = GoManager.Instance.MapInfo;
                    m += prev_stone;
                    UnityEngine.Debug.Log(m);
                    byte[] data = System.Text.Encoding.ASCII.GetBytes(m);

                    NetworkStream stream = client.GetStream();

                    stream.Write(data, 0, data.Length);

                    byte[] buffer = new byte[1024];
                    int bytes = ReadReply(stream, buffer);
                    // rcvmsg is set before rcv, so by the time TurnLoop sees rcv true, the message
                    // is already in place.
                    rcvmsg = Encoding.ASCII.GetString(buffer, 0, bytes);
                    UnityEngine.Debug.Log("client message received as: " + rcvmsg);

                    rcv = true;
                    // Resetting turn before the next pass makes the thread wait on wh, instead of
                    // connecting to the same player again.
                    turn = 0;
                    stream.Close();
                }
                finally
                {
                    client.Close();
                }
            }
            else if (turn == 2)
            {
                UnityEngine.Debug.Log("hi");
                // Same exchange as white's branch, on black's port.
                TcpClient client = Connect(8053);
                try
                {
                    string m = GoManager.Instance.MapInfo;
                    m += prev_stone;
                    UnityEngine.Debug.Log(m);
                    byte[] data = System.Text.Encoding.ASCII.GetBytes(m);

                    NetworkStream stream = client.GetStream();

                    stream.Write(data, 0, data.Length);

                    byte[] buffer = new byte[1024];
                    int bytes = ReadReply(stream, buffer);
                    rcvmsg = Encoding.ASCII.GetString(buffer, 0, bytes);
                    UnityEngine.Debug.Log("client message received as: " + rcvmsg);

                    rcv = true;
                    turn = 0;
                    stream.Close();
                }
                finally
                {
                    client.Close();
                }
            }
        }
    }

}
