// Stand-in for the game server: answers PWebModuleRequest over HTTP and pushes rocket events over a WebSocket, from a round clock of its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using SolreTec.Internal.Proto.StellarWeb;

var port = args.FirstOrDefault() ?? Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "5005";
var app = WebApplication.Create();
app.Urls.Add($"http://127.0.0.1:{port}");
app.UseWebSockets();
var rounds = new RoundClock();

app.MapPost("/api", async (HttpContext context) =>
{
    using var body = new MemoryStream();
    await context.Request.Body.CopyToAsync(body);
    var request = PWebModuleRequest.Parser.ParseFrom(body.ToArray());
    var response = new PWebModuleResponse { Trx = request.Trx, RocketGeneratorState = rounds.State() };
    response.RocketModuleState = new PModuleRocketState { CurrentBets = rounds.Stakes() };
    response.RocketModuleState.History.AddRange(rounds.History);
    await context.Response.Body.WriteAsync(response.ToByteArray());
});

app.Map("/ws", async (HttpContext context) =>
{
    using var socket = await context.WebSockets.AcceptWebSocketAsync();
    var subscribed = new HashSet<string>();
    _ = Task.Run(async () =>
    {
        var buffer = new byte[4096];
        while (socket.State == WebSocketState.Open)
        {
            var received = await socket.ReceiveAsync(buffer, CancellationToken.None);
            if (received.MessageType == WebSocketMessageType.Close)
            {
                break;
            }

            var packet = PTcpModule.Parser.ParseFrom(buffer, 0, received.Count);
            if (packet.Subscribe != null)
            {
                lock (subscribed)
                {
                    _ = packet.Subscribe.Subscribe ? subscribed.Add(packet.Module) : subscribed.Remove(packet.Module);
                }
            }
        }
    });
    while (socket.State == WebSocketState.Open && !context.RequestAborted.IsCancellationRequested && !app.Lifetime.ApplicationStopping.IsCancellationRequested)
    {
        await Task.Delay(500);
        string[] modules;
        lock (subscribed)
        {
            modules = subscribed.ToArray();
        }

        foreach (var module in modules)
        {
            var packet = new PTcpModule { Module = module, Event = new PWebModuleEvent { Module = module, RocketGeneratorState = rounds.State(), RocketGeneratorStakes = rounds.Stakes() } };
            await socket.SendAsync(packet.ToByteArray(), WebSocketMessageType.Binary, true, CancellationToken.None).ContinueWith(_ => { });
        }
    }
});

app.Run();

internal class RoundClock
{
    private const int BET = 1;
    private const int PLAY = 2;
    private const int WIN = 3;
    private const int LOSE = 4;
    private const double BET_SECONDS = 5;
    private const double RESULT_SECONDS = 2;

    private readonly DateTime _start = DateTime.UtcNow;
    private readonly Random _random = new();
    private readonly List<long> _history = new();
    private ulong _round;
    private double _roundStart;
    private double _flightSeconds;

    public IEnumerable<long> History
    {
        get
        {
            lock (_history)
            {
                Advance();
                return _history.ToArray();
            }
        }
    }

    public PRocketGeneratorState State()
    {
        lock (_history)
        {
            var elapsed = Advance() - _roundStart;
            var status = elapsed < BET_SECONDS ? BET : elapsed < BET_SECONDS + _flightSeconds ? PLAY : _round % 2 == 0 ? WIN : LOSE;
            return new PRocketGeneratorState { UniqueId = _round, Status = status, CurrentTime = (long)(Now() * 1000), TickInterval = 100, StateName = "rocket" };
        }
    }

    public PRocketGeneratorStakes Stakes()
    {
        var stakes = new PRocketGeneratorStakes();
        var status = State().Status;
        for (var bot = 1; bot <= 3; bot++)
        {
            stakes.Stakes.Add(new PRocketGeneratorStakes.Types.Stake
            {
                Token = "bot" + bot,
                Bet = (ulong)(bot * 100),
                Win = status == WIN ? bot * 150 : 0,
                Accepted = status == BET || status == PLAY
            });
        }

        return stakes;
    }

    private double Now() => (DateTime.UtcNow - _start).TotalSeconds;

    private double Advance()
    {
        var now = Now();
        while (_round == 0 || now - _roundStart >= BET_SECONDS + _flightSeconds + RESULT_SECONDS)
        {
            if (_round > 0)
            {
                _roundStart += BET_SECONDS + _flightSeconds + RESULT_SECONDS;
                _history.Insert(0, (long)(100 + _flightSeconds * 50));
                _history.RemoveRange(Math.Min(_history.Count, 10), Math.Max(0, _history.Count - 10));
            }

            _round++;
            _flightSeconds = 1 + _random.NextDouble() * 5;
        }

        return now;
    }
}
