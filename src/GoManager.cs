using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The 19 x 19 board and the Connect6 rules: checks each move handed in, places its two stones and
/// looks for six in a row.
/// </summary>
public class GoManager : MonoBehaviour
{
    public static GoManager Instance;
    public GameObject UIManager;
    public bool ProcessStart;
    /// <summary>
    /// The move to check, XXYYXXYY: two stones, each two digits of x (column) then two of y (row).
    /// </summary>
    public string InPutIndex;
    /// <summary>
    /// The board as it is sent to the players, row by row from y = 0: '0' empty, '1' white, '2' black.
    /// </summary>
    public string MapInfo = new string('0', 361);
    public int NumOfStones;
    public List<GameObject> PutStoneList = new List<GameObject>();
    public List<GameObject> NowCheckingList = new List<GameObject>();

    private GameObject[,] Board = new GameObject[19, 19];

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Returns true when InPutIndex is rejected, after setting the reason on the UIManager; a rejected
    /// move changes nothing. Otherwise places both stones for the side to move and checks for a result.
    /// </summary>
    public bool ErrorCheck()
    {
        UIManager ui = UIManager.GetComponent<UIManager>();
        if (InPutIndex == null || InPutIndex.Length != 8)
        {
            ui.IsIndexWrong = true;
            return true;
        }
        foreach (char c in InPutIndex)
        {
            if (c < '0' || c > '9')
            {
                ui.IsIndexWrong = true;
                return true;
            }
        }
        int[] p = new int[4];
        for (int i = 0; i < 4; ++i)
        {
            p[i] = int.Parse(InPutIndex.Substring(i * 2, 2));
            if (p[i] > 18)
            {
                ui.IsOutOfRange = true;
                return true;
            }
        }
        if (Board[p[0], p[1]] != null || Board[p[2], p[3]] != null || (p[0] == p[2] && p[1] == p[3]))
        {
            ui.IsDupl = true;
            return true;
        }

        // The side to move comes from the stone count, the same way as in SixGoServer.
        bool white = PutStoneList.Count / 2 % 2 == 0;
        char color = white ? '1' : '2';
        for (int i = 0; i < 4; i += 2)
        {
            GameObject stone = new GameObject(white ? "WhiteStone" : "BlackStone");
            GameObject effect = new GameObject("MadeEffect " + InPutIndex.Substring(i * 2, 2) + "," + InPutIndex.Substring(i * 2 + 2, 2));
            effect.SetActive(false);
            effect.transform.SetParent(stone.transform);
            stone.AddComponent<GoStone>().MadeEffect = effect;
            Board[p[i], p[i + 1]] = stone;
            PutStoneList.Add(stone);
            MapInfo = MapInfo.Remove(p[i + 1] * 19 + p[i], 1).Insert(p[i + 1] * 19 + p[i], color.ToString());
        }
        NumOfStones = PutStoneList.Count;

        // Row, column and both diagonals through each new stone. A run of six or more wins: Connect6
        // counts an overline as a win.
        int[,] lines = { { 1, 0 }, { 0, 1 }, { 1, 1 }, { 1, -1 } };
        for (int i = 0; i < 4; i += 2)
        {
            for (int d = 0; d < 4; ++d)
            {
                NowCheckingList.Clear();
                NowCheckingList.Add(Board[p[i], p[i + 1]]);
                for (int s = -1; s <= 1; s += 2)
                {
                    int x = p[i] + s * lines[d, 0], y = p[i + 1] + s * lines[d, 1];
                    while (x >= 0 && x < 19 && y >= 0 && y < 19 && MapInfo[y * 19 + x] == color)
                    {
                        NowCheckingList.Add(Board[x, y]);
                        x += s * lines[d, 0];
                        y += s * lines[d, 1];
                    }
                }
                if (NowCheckingList.Count >= 6)
                {
                    if (NowCheckingList.Count == 6)
                        ui.IsSixMade = true;
                    else
                        ui.IsOverSix = true;
                    if (white)
                        ui.WhiteWin = true;
                    else
                        ui.BlackWin = true;
                    ui.WinCheck();
                    return false;
                }
            }
        }
        if (361 - NumOfStones < 2)
        {
            ui.Draw = true;
            ui.WinCheck();
        }
        return false;
    }
}
