/*
 * Static helpers turn mob alignments into hex text colors and exit directions into English phrases
 * for where something came from or went to. The two parameters carry in the display event list and
 * the Realm page from the parent component. Nothing else in the class holds state.
 */
using Microsoft.AspNetCore.Components;
using WebMUD.Core.Shared;
using WebMUD.Web.RealmClient.Library;
using WebMUD.Web.RealmClient.Pages;

namespace WebMUD.Web.RealmClient.Components;

public partial class WebMUDEventRenderer : ComponentBase
{
    /// <summary>
    /// Evil and VeryEvil share the magenta color, and every other alignment falls through to the
    /// tan default.
    /// </summary>
    protected static string GetMobColor(MobInfo mob)
    {
        switch (mob.Alignment)
        {
            case MobTypeAlignment.Evil:
            case MobTypeAlignment.VeryEvil:
                return "#f115ff";

            default:
                return "#cfb484";
        }
    }

    /// <summary>
    /// Gives the phrase for an arrival, so North yields "the north" and Up yields "above"; an
    /// unmatched enum value returns "nowhere" rather than throwing.
    /// </summary>
    protected static string FromDirection(ExitDirection exitDirection)
    {
        switch (exitDirection)
        {
            case ExitDirection.North:
                return "the north";

            case ExitDirection.South:
                return "the south";

            case ExitDirection.East:
                return "the east";

            case ExitDirection.West:
                return "the west";

            case ExitDirection.NorthEast:
                return "the northeast";

            case ExitDirection.NorthWest:
                return "the northwest";

            case ExitDirection.SouthEast:
                return "the southeast";

            case ExitDirection.SouthWest:
                return "the southwest";

            case ExitDirection.Up:
                return "above";

            case ExitDirection.Down:
                return "below";

            default:
                return "nowhere";
        }
    }

    /// <summary>
    /// Gives the phrase for a departure, so Up yields "upwards" where the arrival form says
    /// "above"; an unmatched value returns "to nowhere".
    /// </summary>
    protected static string ToDirection(ExitDirection exitDirection)
    {
        switch (exitDirection)
        {
            case ExitDirection.North:
                return "to the north";

            case ExitDirection.South:
                return "to the south";

            case ExitDirection.East:
                return "to the east";

            case ExitDirection.West:
                return "to the west";

            case ExitDirection.NorthEast:
                return "to the northeast";

            case ExitDirection.NorthWest:
                return "to the northwest";

            case ExitDirection.SouthEast:
                return "to the southeast";

            case ExitDirection.SouthWest:
                return "to the southwest";

            case ExitDirection.Up:
                return "upwards";

            case ExitDirection.Down:
                return "downwards";

            default:
                return "to nowhere";
        }
    }

    /// <summary>
    /// The null! initializer only silences the nullable warning, so the list stays null until the
    /// parent sets the parameter.
    /// </summary>
    [Parameter] public WebMUDList<DisplayEvent> DisplayEvents { get; set; } = null!;

    /// <summary>
    /// This property also stays null unless the parent supplies it.
    /// </summary>
    [Parameter] public Realm RealmPage { get; set; } = null!;
}
