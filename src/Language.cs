/*
 * Looks up display text for a phrase id in the language chosen by the static languageCode.
 * getPhrase lowercases the id and runs one switch that fills per-language locals, all preset to a
 * fallback, then a second switch on languageCode returns one of those locals. An id with no case,
 * or a case that sets no text for the chosen language, returns "Undefined Phrase"; an unrecognised
 * code returns "Invalid language code" whatever the id.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Invasion_Defender
{
    static class Language
    {
        /// <summary>
        /// Read on every getPhrase call, so assigning it changes the language of the very next
        /// lookup with nothing to reload. It is matched case-sensitively against "en", "es", "de"
        /// and "fr", unlike the id, so "EN" falls through to the invalid-code result.
        /// </summary>
        public static string languageCode = "en";

        /// <summary>
        /// Gets the phrase for the given id in the current language
        /// </summary>
        public static string getPhrase(string id)
        {
            // Each language slot starts as this fallback, so a case that assigns only English
            // leaves the others returning it; for example "back" with languageCode "es" returns
            // "Undefined Phrase" rather than an English word.
            string notFound = "Undefined Phrase";
            string English = notFound;
            string Spanish = notFound;
            string German = notFound;
            string French = notFound;
            
            // NOTE: if the dictionary phrase is not found, it will output the defaulted phrase

            switch (id.ToLower())
            {

                // Only English text is set for this id, so every other language code gets the
                // fallback.
                case "copyright1":
                    English = "Copyright ©2009-2010 Northbeam Studio v1.04    -    Programming by Alex Morgan   -   3D Modelling and Texturing by Sam Carter   -   Sound and Music by Alex Morgan   -   2D Art and UI by Alex Morgan and Sam Carter   -   UI Elements by Pat Rivers @ ui-artist.example   -   Thankyou to our good friends at Bluefield Labs for all the support   -   Thankyou to everyone that helped test Invasion Defender and make it the game it is today   -   Look out for Invasion Defender coming to the PC in 2010 with additional game modes and an improved graphics engine";
                    break;
                
                case "medalsortall":
                    English = "All";
                    Spanish = "Todo";
                    break;

                case "medalsortawarded":
                    English = "Awarded";
                    Spanish = "Ganados";
                    break;

                case "medalsortnotawarded":
                    English = "Not Awarded";
                    Spanish = "No ganado";
                    break;

                // The returned text need not resemble the id: this id yields "Rank" and "medals"
                // below yields "Statistics", so callers depend on the id, not on the wording.
                case "medalsortcolor":
                    English = "Rank";
                    break;


                case "normal":
                    English = "Normal";
                    Spanish = "Normal";
                    break;

                case "hardcore":
                    English = "Hardcore";
                    Spanish = "Duro";
                    break;

                case "tutorial":
                    English = "Tutorial";
                    Spanish = "Lecciones";
                    break;

                case "medals":
                    English = "Statistics";
                    break;

                case "options":
                    English = "Options";
                    Spanish = "Opciones";
                    break;

                case "exit":
                    English = "Exit";
                    Spanish = "Salir";
                    break;

                case "style":
                    English = "Style";
                    Spanish = "Estilo";
                    break;

                case "sound":
                    English = "Sound";
                    Spanish = "Sonida";
                    break;

                case "music":
                    English = "Music";
                    Spanish = "Música";
                    break;

                case "screensize":
                    English = "Screen Size";
                    Spanish = "Talla de visualización";
                    break;

                case "back":
                    English = "Back";
                    break;

                case "descnormal":
                    English = "Play with normal damage and rules";
                    Spanish = "Jugar el juego con configuración fácil";
                    break;

                case "deschardcore":
                    English = "Play with high damage and no pause between waves";
                    Spanish = "Jugar el juego con configuración difícil";
                    break;

                case "desctutorial":
                    English = "Take a tutorial and learn to play";
                    Spanish = "Aprende a jugar";
                    break;

                case "descmedals":
                    English = "View the list of badges and player stats";
                    break;

                case "descoptions":
                    English = "Set the game options";
                    Spanish = "XXXX el opciones de juego";
                    break;

                case "descexit":
                    English = "Leave the game";
                    Spanish = "Salir el juego";
                    break;

                case "descstyle":
                    English = "Change the graphic style";
                    Spanish = "XXXXX el estilo de visualización";
                    break;
                   
                case "descvolume1":
                    English = "Adjust sound effect volume";
                    Spanish = "XXXXXX el XXX de sonidas";
                    break;

                case "descvolume2":
                    English = "Adjust music volume";
                    Spanish = "xxxxxx el XXXX de música";
                    break;

                case "descscreensize":
                    English = "Adjust the viewable screen size";
                    Spanish = "XXXX el talla de visualización";
                    break;

                case "descmainmenu":
                    English = "Return to the main menu";
                    break;

                case "earntounlock1":
                    English = "EARN MORE LIFETIME SCORE TO UNLOCK";
                    Spanish = "Tengo mas XXXX de vida a lleva";
                    break;
            }

            // This switch runs whether or not the id matched, which is how both fallbacks arise:
            // an unknown id in a known language returns the untouched local, while an unknown code
            // never reads any local.
            switch (languageCode)
            {
                case "en":
                    return English;

                case "es":
                    return Spanish;

                // No case assigns German or French text, so these two branches return the fallback
                // for every id.
                case "de":
                    return German;

                case "fr":
                    return French;

                // Kept distinct from the unknown-id fallback, so the displayed text shows whether
                // the language code or the phrase id failed to match.
                default:
                    return "Invalid language code";
            }
        }
    }
}
