// Stand-in for the game's server: the Core API over HTTP and the realm hub over SignalR, on
// in-memory state loaded from seed.json. It also serves the built client, so one command
// starts everything.
using WebMUD.Core.Shared;

RealmServer.RealmServerApp.Build(args).Run();

namespace RealmServer
{
    public static class RealmServerApp
    {
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.WebHost.UseStaticWebAssets();
            var ownAddress = builder.Configuration["Urls"]!.Split(';')[0].TrimEnd('/');
            builder.Services.AddSingleton(Game.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"), ownAddress));
            builder.Services.AddSignalR();
            builder.Services.AddHostedService<RestTicker>();

            var app = builder.Build();
            app.UseBlazorFrameworkFiles();
            app.UseStaticFiles();

            app.MapGet("/Character", (Game game) => game.Characters.ToArray());
            app.MapGet("/Character/{id:guid}", (Game game, Guid id) => game.Find(id) is { } character ? Results.Ok(character) : Results.NotFound());
            app.MapGet("/Character/comms/{id:guid}", (Game game, Guid id) => game.Comms.Where(x => x.Owner == id).Cast<CommInfo>().ToArray());
            app.MapPost("/Character", (Game game, PlayerCharacter request) => game.Create(request));
            app.MapGet("/Race", (Game game) => game.Races);
            app.MapGet("/Class", (Game game) => game.Classes);
            app.MapGet("/Realm", (Game game) => new[] { game.Realm });
            app.MapGet("/Destination", (Game game, Guid playerCharacterID) => game.Rooms.Select(Game.Plain).ToArray());
            app.MapGet("/AI/GetPlayerAISettings/{id:guid}", (Game game, Guid id) => game.Find(id)?.AISettings);
            app.MapGet("/AI/GetPlayerKnownSpells/{id:guid}", (Game game, Guid id) => game.Spells.Cast<SpellDetails>().ToArray());
            app.MapHub<RealmHub>("/realmhub");
            app.MapFallbackToFile("index.html");

            return app;
        }
    }
}
