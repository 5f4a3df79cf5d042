global using Bunit;
global using Xunit;
using System.Net;
using System.Net.Sockets;
using Blazored.Modal;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using RealmServer;
using SignIn;

namespace WebMUD.Tests;

/// <summary>The stand-in server on a loopback port, fresh from its seed.</summary>
public sealed class StandInServer : IAsyncDisposable
{
    private StandInServer(string address, WebApplication app)
    {
        Address = address;
        App = app;
    }

    public string Address { get; }
    public WebApplication App { get; }
    public Game Game => App.Services.GetRequiredService<Game>();
    public Guid Id(string firstName) => Game.Characters.First(x => x.FirstName == firstName).PlayerCharacterId;

    public static async Task<StandInServer> Start(string? address = null)
    {
        if (address == null)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            address = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
            listener.Stop();
        }

        var app = RealmServerApp.Build(["--urls", address]);
        await app.StartAsync();
        return new StandInServer(address, app);
    }

    public async ValueTask DisposeAsync() => await App.DisposeAsync();

    /// <summary>Waits until the character's connection is gone, as when its page was left.</summary>
    public async Task Left(Guid playerCharacterID)
    {
        for (var i = 0; i < 50 && Game.Connections.ContainsKey(playerCharacterID); i++)
            await Task.Delay(100);
        Assert.False(Game.Connections.ContainsKey(playerCharacterID));
    }

    /// <summary>A new tab on the game screen of the character, once it shows the first room.</summary>
    public IRenderedComponent<CascadingBlazoredModal> Enter(string firstName)
    {
        var page = Tab().Open<WebMUD.Web.RealmClient.Pages.Realm>(p => p.Add(x => x.PlayerCharacterID, Id(firstName)));
        page.Sees("#divMainMessages", "Town Square");
        return page;
    }

    /// <summary>A browser tab: the client's services as Program.cs registers them, against this server.</summary>
    public BunitContext Tab()
    {
        var tab = new BunitContext();
        tab.JSInterop.Mode = JSRuntimeMode.Loose;
        tab.Services.AddSingleton<IConfiguration>(new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string?> { ["SignIn:UserId"] = Guid.NewGuid().ToString() }).Build());
        tab.Services.AddScoped(_ => new HttpClient { BaseAddress = new Uri(Address + "/") });
        tab.Services.AddBlazoredModal();
        tab.Services.AddAuthorizationCore();
        tab.Services.AddScoped<AuthenticationStateProvider, SignInStandIn>();
        return tab;
    }
}

public static class TabExtensions
{
    /// <summary>Renders a page inside the modal host, as App.razor does.</summary>
    public static IRenderedComponent<CascadingBlazoredModal> Open<TPage>(this BunitContext tab, Action<ComponentParameterCollectionBuilder<TPage>>? parameters = null)
        where TPage : IComponent
        => tab.Render<CascadingBlazoredModal>(p => p.AddChildContent<TPage>(parameters ?? (_ => { })));

    public static string Url(this BunitContext tab) => tab.Services.GetRequiredService<NavigationManager>().Uri;

    public static void Command(this IRenderedComponent<CascadingBlazoredModal> page, string command)
    {
        page.On("#txtCommand", x => x.Input(command));
        page.On("#txtCommand", x => x.KeyUp(key: "Enter"));
    }

    /// <summary>
    /// Acts on the element once it is there, inside the renderer's dispatcher so that no timer's
    /// render can come between finding it and firing its handler.
    /// </summary>
    public static void On(this IRenderedComponent<CascadingBlazoredModal> page, string selector, Action<AngleSharp.Dom.IElement> action, int index = 0)
        => page.WaitForAssertion(() => page.InvokeAsync(() => action(page.FindAll(selector)[index])).GetAwaiter().GetResult(), TimeSpan.FromSeconds(10));

    public static void Click(this IRenderedComponent<CascadingBlazoredModal> page, string selector, int index = 0)
        => page.On(selector, x => x.Click(), index);

    public static void Change(this IRenderedComponent<CascadingBlazoredModal> page, string selector, object value, int index = 0)
        => page.On(selector, x => x.Change(value), index);

    public static void GoesTo(this IRenderedComponent<CascadingBlazoredModal> page, BunitContext tab, string path)
        => page.WaitForAssertion(() => Assert.EndsWith(path, tab.Url()), TimeSpan.FromSeconds(10));

    public static void Sees(this IRenderedComponent<CascadingBlazoredModal> page, string selector, string text)
        => page.WaitForAssertion(() => Xunit.Assert.Contains(text, page.Find(selector).TextContent), TimeSpan.FromSeconds(10));
}
