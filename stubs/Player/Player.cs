// Stand-in for the two player programs, which can't be had here: white.exe listens on 8052 and
// black.exe on 8053, and to each request (the board's 361 characters, then the last move) answers
// the first two empty points in row order as XXYYXXYY.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

int port = Path.GetFileNameWithoutExtension(Environment.ProcessPath) == "white" ? 8052 : 8053;
TcpListener listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
while (true)
{
    using TcpClient client = listener.AcceptTcpClient();
    NetworkStream stream = client.GetStream();
    byte[] request = new byte[361 + 8];
    for (int read = 0, n = 1; read < request.Length && n > 0; read += n)
        n = stream.Read(request, read, request.Length - read);
    string board = Encoding.ASCII.GetString(request, 0, 361);
    string move = "";
    for (int i = 0; i < 361 && move.Length < 8; ++i)
        if (board[i] == '0')
            move += (i % 19).ToString("00") + (i / 19).ToString("00");
    stream.Write(Encoding.ASCII.GetBytes(move));
}
