/*
 * Renders the client-side text for one spell invocation as one or more coloured lines, each a span
 * followed by a line break. The single render method switches on the invocation's result. Refusals
 * and errors produce fixed red messages. Successful casts fill the start, cast and description
 * templates from the spell's message data with the spell, caster and target names and the spell's
 * value. The realm page parameter supplies only the local player's ID, which decides whether a
 * line is worded as "You ..." or names another character. Nothing is stored between renders, so
 * each render depends only on the two parameters.
 */
#nullable disable
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using WebMUD.Core.Shared;
using WebMUD.Web.RealmClient.Pages;

namespace WebMUD.Web.RealmClient.Components
{
    /// <summary>
    /// Holds no state of its own. What it shows is rebuilt from the current parameter values every
    /// time the framework renders it.
    /// </summary>
    public class WebMUDCastSpell : ComponentBase
    {
        /// <summary>
        /// Only PlayerCharacterID is read from it. That ID is compared with caster and target IDs
        /// to choose first-person or third-person wording. When the ID is null, every comparison is
        /// false and third-person text is used.
        /// </summary>
        [Parameter]
        public Realm RealmPage { get; set; }
        /// <summary>
        /// Must be set before rendering, because its Result is read without a null check. Which
        /// other members are read depends on the result: PotentialTargets, TypedTargetName, Caster,
        /// CastTarget, Spell, EvilInCombat and CastedSpellMessageData.
        /// </summary>
        [Parameter]
        public InvokeSpellEvent InvokeSpell { get; set; }
        /// <summary>
        /// Each builder call carries a literal sequence number that is unique in the method. The
        /// renderer matches output between renders by these numbers, so added calls need new
        /// constant numbers rather than computed or reused ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // A result with no matching case renders nothing, and a case whose messages are all
            // blank also produces no output.
            switch (InvokeSpell.Result)
            {
                case SpellResult.CantCastThatSpell:
                    // AddMarkupContent inserts its string as raw HTML and is used here only for
                    // fixed text. Anything taken from game data goes through AddContent, which
                    // inserts it as encoded text.
                    __builder.AddMarkupContent(0, "<span style=\"color:#ff5555\">You may not cast that spell!</span>\r\n        <br>");
                    break;
                case SpellResult.MustSpecifyTarget:
                    __builder.AddMarkupContent(1, "<span style=\"color:#ff5555\">You must specify a target for that spell!</span>");
                    __builder.AddMarkupContent(2, "<br>");
                    break;
                case SpellResult.CantSpecifyTarget:
                    __builder.AddMarkupContent(3, "<span style=\"color:#ff5555\">You may not specify a target for that spell!</span>");
                    __builder.AddMarkupContent(4, "<br>");
                    break;
                case SpellResult.MultipleTargets:
                    // Lists the ambiguous candidates under a header. With an empty
                    // PotentialTargets, only the header and its break appear.
                    __builder.AddMarkupContent(5, "<span style=\"color:#ff5555\">Please be more specific. You could have meant any of these:</span>");
                    __builder.AddMarkupContent(6, "<br>");
                    foreach (var item in InvokeSpell.PotentialTargets)
                    {
                        __builder.OpenElement(7, "span");
                        __builder.AddAttribute(8, "class", "text-orange");
                        __builder.AddContent(9, "-- ");
                        // Inserted as text, so markup characters in a character's name display
                        // literally. Each candidate gets its own orange line, for example "--
                        // Goblin".
                        __builder.AddContent(10, item.Name);
                        __builder.CloseElement();
                        __builder.AddMarkupContent(11, "<br>");
                    }
                    break;
                case SpellResult.TargetNotFound:
                    __builder.OpenElement(12, "span");
                    __builder.AddAttribute(13, "style", "color:#ff5555");
                    __builder.AddContent(14, "You don't see ");
                    // Echoes the name exactly as the player typed it, for example "You don't see
                    // gobln here!", because no character was matched.
                    __builder.AddContent(15, InvokeSpell.TypedTargetName);
                    __builder.AddContent(16, " here!");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(17, "<br>");
                    break;
                case SpellResult.NotEnoughMana:
                    __builder.AddMarkupContent(18, "<span style=\"color:#ff5555\">You do not have enough mana to cast that spell!</span>");
                    __builder.AddMarkupContent(19, "<br>");
                    break;
                case SpellResult.AlreadyCastedSpell:
                    __builder.AddMarkupContent(20, "<span style=\"color:#ff5555\">You have already cast a spell this round!</span>");
                    __builder.AddMarkupContent(21, "<br>");
                    break;
                case SpellResult.NoEffect:
                    __builder.OpenElement(22, "span");
                    __builder.AddAttribute(23, "style", "color:#ff5555");
                    __builder.AddContent(24, "Your spell has no effect on ");
                    // Reads CastTarget.Name directly, so this result expects a target to be
                    // present on the event.
                    __builder.AddContent(25, InvokeSpell.CastTarget.Name);
                    __builder.AddContent(26, "!");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(27, "<br>");
                    break;
                // Fixed message for a cast that the peaceful setting overrides. Like the other
                // refusals, it names no spell or character.
                case SpellResult.PeacefullOverruled:
                    __builder.AddMarkupContent(28, "<span style=\"color:#ff5555\">You feel overcome with guilt and break off your attack.</span>");
                    __builder.AddMarkupContent(29, "<br>");
                    break;
                case SpellResult.SpellCastFailed:
                    // Uses first-person wording when the local player is the caster. For example,
                    // a caster ID equal to the player ID with spell "Bless" gives "You attempt to
                    // cast Bless, but fail.", while anyone else sees "Ann attempts to cast Bless,
                    // but fails."
                    if (InvokeSpell.Caster.ID == RealmPage.PlayerCharacterID)
                    {
                        __builder.OpenElement(30, "span");
                        __builder.AddAttribute(31, "style", "color:#005A8E;");
                        __builder.AddContent(32, "You attempt to cast ");
                        __builder.AddContent(33, InvokeSpell.Spell.SpellName);
                        __builder.AddContent(34, ", but fail.");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(35, "\r\n            <br>");
                    }
                    else
                    {
                        __builder.OpenElement(36, "span");
                        __builder.AddAttribute(37, "style", "color:#005A8E;");
                        __builder.AddContent(38, InvokeSpell.Caster.Name);
                        __builder.AddContent(39, " attempts to cast ");
                        __builder.AddContent(40, InvokeSpell.Spell.SpellName);
                        __builder.AddContent(41, ", but fails.");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(42, "\r\n            <br>");
                    }
                    break;
                // Fixed refusal text with no names substituted.
                case SpellResult.PvPNotAllowed:
                    __builder.AddMarkupContent(43, "<span style=\"color:#ff5555\">PvP is not allowed in this Realm!</span>");
                    __builder.AddMarkupContent(44, "<br>");
                    break;
                case SpellResult.SelfCastNoTarget:
                    {
                        // One colour serves all three lines of this branch: red when EvilInCombat
                        // is true, aqua otherwise. The other success branches use the same rule.
                        string color = InvokeSpell.EvilInCombat ? "#ff5555" : "aqua";
                        // Each of the start, cast and description lines is emitted only when its
                        // text is not null, empty or whitespace. If CastedSpellMessageData itself
                        // is null, the ?. makes all three checks fail and the branch renders
                        // nothing.
                        if (!string.IsNullOrWhiteSpace(InvokeSpell.CastedSpellMessageData?.StartMessage))
                        {
                            __builder.OpenElement(45, "span");
                            __builder.AddAttribute(46, "style", $"color: {color}");
                            // Only "%s" is substituted in the start message for this result.
                            // Tokens such as "{spellname}" stay literal here.
                            // The target is compared with the local player, not with the
                            // caster, so "%s" becomes "yourself" only on the player's own
                            // screen. If PlayerCharacterID is null, the lifted comparison is
                            // false and the target's name is used. With target ID = player ID
                            // the text "You shield %s" reads "You shield yourself". For anyone
                            // else it reads "You shield Bob".
                            __builder.AddContent(47, InvokeSpell.CastedSpellMessageData.StartMessage.Replace("%s", InvokeSpell.CastTarget.ID == RealmPage.PlayerCharacterID ? "yourself" : InvokeSpell.CastTarget?.Name ?? ""));
                            __builder.CloseElement();
                            __builder.AddMarkupContent(48, "\r\n            <br>");
                        }
                        if (!string.IsNullOrWhiteSpace(InvokeSpell.CastedSpellMessageData?.CastMessage))
                        {
                            __builder.OpenElement(49, "span");
                            __builder.AddAttribute(50, "style", $"color: {color}");
                            // The spell name is substituted first, so a "{target}" or "%s"
                            // produced by a substitution would also be replaced by the later
                            // steps.
                            // Here the target is compared with the caster instead of the local
                            // player. A self-targeted cast therefore reads "yourself" on every
                            // client. "{target}" is replaced before "%s", and both use the
                            // same rule.
                            var targetName = InvokeSpell.CastTarget.ID != InvokeSpell.Caster.ID ? InvokeSpell.CastTarget?.Name ?? "" : "yourself";
                            // The message data is non-null here, so the value's ToString() text
                            // is inserted. For example, "heals {value}" with Value 12 becomes
                            // "heals 12".
                            __builder.AddContent(51, InvokeSpell.CastedSpellMessageData.CastMessage.Replace("{spellname}", InvokeSpell.Spell.SpellName).Replace("{target}", targetName).Replace("%s", targetName).Replace("{value}", InvokeSpell.CastedSpellMessageData.Value.ToString()));
                            __builder.CloseElement();
                            __builder.AddMarkupContent(52, "\r\n            <br>");
                        }
                        if (!string.IsNullOrWhiteSpace(InvokeSpell.CastedSpellMessageData?.DescMessage))
                        {
                            __builder.OpenElement(53, "span");
                            __builder.AddAttribute(54, "style", $"color: {color}");
                            // The description is shown verbatim; no placeholders are replaced in
                            // it for any result.
                            __builder.AddContent(55, InvokeSpell.CastedSpellMessageData?.DescMessage);
                            __builder.CloseElement();
                            __builder.AddMarkupContent(56, "\r\n            <br>");
                        }
                        break;
                    }
                case SpellResult.SelfCast:
                    {
                        // A self-cast uses caster placeholders instead of target ones, since
                        // caster and target are the same character.
                        string color = InvokeSpell.EvilInCombat ? "#ff5555" : "aqua";
                        if (!string.IsNullOrWhiteSpace(InvokeSpell.CastedSpellMessageData?.StartMessage))
                        {
                            __builder.OpenElement(57, "span");
                            __builder.AddAttribute(58, "style", $"color: {color}");
                            // Replaces {spellname} and then {caster}; {target}, %s and {value}
                            // stay literal in this start message. For example, "{caster} begins
                            // chanting {spellname}" with caster Ann and spell Bless gives "Ann
                            // begins chanting Bless".
                            __builder.AddContent(59, InvokeSpell.CastedSpellMessageData?.StartMessage.Replace("{spellname}", InvokeSpell.Spell.SpellName).Replace("{caster}", InvokeSpell.Caster.Name));
                            __builder.CloseElement();
                            __builder.AddMarkupContent(60, "\r\n            <br>");
                        }
                        if (!string.IsNullOrWhiteSpace(InvokeSpell.CastedSpellMessageData?.CastMessage))
                        {
                            __builder.OpenElement(61, "span");
                            __builder.AddAttribute(62, "style", $"color: {color}");
                            // Uses the same replacements as the start message, plus {value} as the
                            // value's text. For example, "{caster} gains {value} armour" with
                            // Value 5 becomes "Ann gains 5 armour".
                            __builder.AddContent(63, InvokeSpell.CastedSpellMessageData.CastMessage.Replace("{spellname}", InvokeSpell.Spell.SpellName).Replace("{caster}", InvokeSpell.Caster.Name).Replace("{value}", InvokeSpell.CastedSpellMessageData.Value.ToString()));
                            __builder.CloseElement();
                            __builder.AddMarkupContent(64, "\r\n            <br>");
                        }
                        if (!string.IsNullOrWhiteSpace(InvokeSpell.CastedSpellMessageData?.DescMessage))
                        {
                            __builder.OpenElement(65, "span");
                            __builder.AddAttribute(66, "style", $"color: {color}");
                            __builder.AddContent(67, InvokeSpell.CastedSpellMessageData?.DescMessage);
                            __builder.CloseElement();
                            __builder.AddMarkupContent(68, "\r\n            <br>");
                        }
                        break;
                    }
                case SpellResult.CastedOnOther:
                    {
                        // In this branch both the caster and the target are named in the text.
                        string color = InvokeSpell.EvilInCombat ? "#ff5555" : "aqua";
                        if (!string.IsNullOrWhiteSpace(InvokeSpell.CastedSpellMessageData?.StartMessage))
                        {
                            __builder.OpenElement(69, "span");
                            __builder.AddAttribute(70, "style", $"color: {color}");
                            // {target} falls back to an empty string when CastTarget is null, so
                            // the line still renders, with a gap where the name would be.
                            __builder.AddContent(71, InvokeSpell.CastedSpellMessageData?.StartMessage.Replace("{spellname}", InvokeSpell.Spell.SpellName).Replace("{caster}", InvokeSpell.Caster.Name).Replace("{target}", InvokeSpell.CastTarget?.Name ?? ""));
                            __builder.CloseElement();
                            __builder.AddMarkupContent(72, "\r\n            <br>");
                        }
                        if (!string.IsNullOrWhiteSpace(InvokeSpell.CastedSpellMessageData?.CastMessage))
                        {
                            __builder.OpenElement(73, "span");
                            __builder.AddAttribute(74, "style", $"color: {color}");
                            // Both {target} and %s become the target's name here, with no
                            // "yourself" wording, unlike the no-target self-cast branch. For
                            // example, "{caster} heals %s for {value}" with Ann, Bob and Value 12
                            // gives "Ann heals Bob for 12".
                            __builder.AddContent(75, InvokeSpell.CastedSpellMessageData.CastMessage.Replace("{spellname}", InvokeSpell.Spell.SpellName).Replace("{caster}", InvokeSpell.Caster.Name).Replace("{target}", InvokeSpell.CastTarget?.Name ?? "")
                                .Replace("%s", InvokeSpell.CastTarget?.Name ?? "").Replace("{value}", InvokeSpell.CastedSpellMessageData.Value.ToString()));
                            __builder.CloseElement();
                            __builder.AddMarkupContent(76, "\r\n            <br>");
                        }
                        if (!string.IsNullOrWhiteSpace(InvokeSpell.CastedSpellMessageData?.DescMessage))
                        {
                            __builder.OpenElement(77, "span");
                            __builder.AddAttribute(78, "style", $"color: {color}");
                            __builder.AddContent(79, InvokeSpell.CastedSpellMessageData?.DescMessage);
                            __builder.CloseElement();
                            __builder.AddMarkupContent(80, "\r\n            <br>");
                        }
                        break;
                    }
                // These three results share one block. Their start and cast messages are shown
                // verbatim with no substitution, so any placeholder in those templates appears
                // literally.
                case SpellResult.RoomCast:
                case SpellResult.AreaCast:
                case SpellResult.SelfRoomCast:
                    {
                        string color = InvokeSpell.EvilInCombat ? "#ff5555" : "aqua";
                        if (!string.IsNullOrWhiteSpace(InvokeSpell.CastedSpellMessageData?.StartMessage))
                        {
                            __builder.OpenElement(81, "span");
                            __builder.AddAttribute(82, "style", $"color: {color}");
                            __builder.AddContent(83, InvokeSpell.CastedSpellMessageData?.StartMessage);
                            __builder.CloseElement();
                            __builder.AddMarkupContent(84, "<br>");
                        }
                        if (!string.IsNullOrWhiteSpace(InvokeSpell.CastedSpellMessageData?.CastMessage))
                        {
                            __builder.OpenElement(85, "span");
                            __builder.AddAttribute(86, "style", $"color: {color}");
                            __builder.AddContent(87, InvokeSpell.CastedSpellMessageData?.CastMessage);
                            __builder.CloseElement();
                            __builder.AddMarkupContent(88, "<br>");
                        }
                        if (!string.IsNullOrWhiteSpace(InvokeSpell.CastedSpellMessageData?.DescMessage))
                        {
                            __builder.OpenElement(89, "span");
                            __builder.AddAttribute(90, "style", $"color: {color}");
                            __builder.AddContent(91, InvokeSpell.CastedSpellMessageData?.DescMessage);
                            __builder.CloseElement();
                            __builder.AddMarkupContent(92, "<br>");
                        }
                        break;
                    }
                case SpellResult.CastOnOther:
                    // The caster test comes first, so a local player targeting themself sees the
                    // caster's wording. Only when the local player is not the caster is the target
                    // test used, and that gives "upon you!". Everyone else sees both names, for
                    // example "Ann moves to cast Bolt upon Bob!".
                    if (InvokeSpell.Caster.ID == RealmPage.PlayerCharacterID)
                    {
                        __builder.OpenElement(93, "span");
                        __builder.AddAttribute(94, "style", "color:#996600");
                        __builder.AddContent(95, "You move to cast ");
                        __builder.AddContent(96, InvokeSpell.Spell.SpellName);
                        __builder.AddContent(97, " upon ");
                        __builder.AddContent(98, InvokeSpell.CastTarget.Name);
                        __builder.AddContent(99, "!");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(100, "\r\n            <br>\r\n            ");
                        // The combat notice is added only on the caster's own screen; targets and
                        // onlookers see just the single line.
                        __builder.AddMarkupContent(101, "<span style=\"color:#996600\">*Combat Engaged*</span>\r\n            <br>");
                    }
                    else if (InvokeSpell.CastTarget.ID == RealmPage.PlayerCharacterID)
                    {
                        __builder.OpenElement(102, "span");
                        __builder.AddAttribute(103, "style", "color:#996600");
                        __builder.AddContent(104, InvokeSpell.Caster.Name);
                        __builder.AddContent(105, " moves to cast ");
                        __builder.AddContent(106, InvokeSpell.Spell.SpellName);
                        __builder.AddContent(107, " upon you!");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(108, "<br>");
                    }
                    else
                    {
                        __builder.OpenElement(109, "span");
                        __builder.AddAttribute(110, "style", "color:#996600");
                        __builder.AddContent(111, InvokeSpell.Caster.Name);
                        __builder.AddContent(112, " moves to cast ");
                        __builder.AddContent(113, InvokeSpell.Spell.SpellName);
                        __builder.AddContent(114, " upon ");
                        __builder.AddContent(115, InvokeSpell.CastTarget.Name);
                        __builder.AddContent(116, "!");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(117, "<br>");
                    }
                    break;
                case SpellResult.CastOnRoom:
                    // Only two wordings exist here because a room cast has no single target. The
                    // caster sees the attack line plus the combat notice, and everyone else sees
                    // the caster's name, for example "Ann moves to cast Storm on the room!".
                    if (InvokeSpell.Caster.ID == RealmPage.PlayerCharacterID)
                    {
                        __builder.OpenElement(118, "span");
                        __builder.AddAttribute(119, "style", "color:#996600");
                        __builder.AddContent(120, "You move to attack the room with ");
                        __builder.AddContent(121, InvokeSpell.Spell.SpellName);
                        __builder.AddContent(122, "!");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(123, "<br>\r\n            ");
                        __builder.AddMarkupContent(124, "<span style=\"color:#996600\">*Combat Engaged*</span>");
                        __builder.AddMarkupContent(125, "<br>");
                    }
                    else
                    {
                        __builder.OpenElement(126, "span");
                        __builder.AddAttribute(127, "style", "color:#996600");
                        __builder.AddContent(128, InvokeSpell.Caster.Name);
                        __builder.AddContent(129, " moves to cast ");
                        __builder.AddContent(130, InvokeSpell.Spell.SpellName);
                        __builder.AddContent(131, " on the room!");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(132, "<br>");
                    }
                    break;
            }
        }
    }
}
