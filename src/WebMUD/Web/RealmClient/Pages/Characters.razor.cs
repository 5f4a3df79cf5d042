/*
 * Fetches the character list from the server's "Character" endpoint when the page initializes,
 * then navigates either to character creation or into the game realm for a chosen character.
 */
namespace WebMUD.Web.RealmClient.Pages;

using Microsoft.AspNetCore.Components;
using System.Net.Http.Json;
using WebMUD.Core.Shared;

partial class Characters
{
    [Inject] HttpClient Http { get; set; }
    [Inject] NavigationManager Nav { get; set; }

    /// <summary>
    /// Stays null until the first fetch finishes.
    /// </summary>
    private List<PlayerCharacter>? characters;

    protected async Task PopulateCharacters()
    {
        characters = (await Http.GetFromJsonAsync<PlayerCharacter[]>("Character")).ToList();
        // Requests a re-render so the loaded list appears.
        StateHasChanged();
    }

    protected override async Task OnInitializedAsync()
    {
        await PopulateCharacters();
        await base.OnInitializedAsync();
    }

    protected void CreateCharacterClick()
        => Nav.NavigateTo("/charactercreate");

    protected void EnterRealm(Guid characterID)
        => Nav.NavigateTo($"/gamerealm/{characterID}");
}
