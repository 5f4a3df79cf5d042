// Stand-in for the game's server: the realm hub. Replies and events go out as "RealmEvent" to the
// connection of each character they concern.
using Microsoft.AspNetCore.SignalR;
using WebMUD.Core.Shared;

namespace RealmServer;

public class RealmHub(Game game) : Hub
{
    public async Task CharacterInfoRequest(CharacterInfoRequest request)
    {
        if (game.Find(request.PlayerCharacterID) is { } character)
            await Clients.Caller.SendAsync("RealmEvent", new RealmEvent(RealmEventType.RealmCharacterInfo, null, game.InfoPacket(character)));
    }

    public async Task EnterRealm(EnterRealmRequest request)
    {
        if (game.Find(request.PlayerCharacterID) is not { } character)
            return;

        game.Connections[character.PlayerCharacterId] = Context.ConnectionId;
        await Send(Clients, game, game.EnterRealm(character));
    }

    public Task SaveAISettings(AISettings settings)
    {
        var entered = game.Connections.FirstOrDefault(x => x.Value == Context.ConnectionId).Key;
        if (game.Find(entered) is { } character)
            character.AISettings = settings;
        return Task.CompletedTask;
    }

    public async Task PlayerCommand(PlayerCommandRequest request)
    {
        if (game.Find(request.PlayerCharacterID) is not { } character)
            return;

        // A reconnected client sends its commands over a new connection.
        game.Connections[character.PlayerCharacterId] = Context.ConnectionId;
        await Send(Clients, game, game.Command(character, request.Command));
    }

    public override Task OnDisconnectedAsync(Exception? exception)
    {
        foreach (var entry in game.Connections.Where(x => x.Value == Context.ConnectionId))
            game.Connections.TryRemove(entry);
        return base.OnDisconnectedAsync(exception);
    }

    public static async Task Send(IHubClients<IClientProxy> clients, Game game, List<(Guid To, RealmEvent Event)> events)
    {
        foreach (var (to, realmEvent) in events)
        {
            if (game.Connections.TryGetValue(to, out var connectionID))
                await clients.Client(connectionID).SendAsync("RealmEvent", realmEvent);
        }
    }
}

/// <summary>Every five seconds, resting characters regain HP and MA and get their prompt.</summary>
public class RestTicker(Game game, IHubContext<RealmHub> hub) : BackgroundService
{
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        using var timer = new PeriodicTimer(TimeSpan.FromSeconds(5));
        while (await timer.WaitForNextTickAsync(stoppingToken))
            await RealmHub.Send(hub.Clients, game, game.RestTick());
    }
}
