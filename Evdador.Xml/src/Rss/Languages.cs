namespace Evdador.Xml.Rss
{
    /// <summary>
    /// A static class with language string constants.
    /// </summary>
    /// <remarks>
    /// Cresspondig tags can be found in http://www.w3.org/RSS/Activity
    /// </remarks>
    public sealed class Languages
    {
        /// <summary>
        /// Afrikaans.
        /// </summary>
        public const string Afrikaans = "af";
        /// <summary>
        /// Albanian.
        /// </summary>
        public const string Albanian = "sq";
        /// <summary>
        /// Basque.
        /// </summary>
        public const string Basque = "eu";
        /// <summary>
        /// Belarusian.
        /// </summary>
        public const string Belarusian = "be";
        /// <summary>
        /// Bulgarian.
        /// </summary>
        public const string Bulgarian = "bg";
        /// <summary>
        /// Catalan.
        /// </summary>
        public const string Catalan = "ca";
        /// <summary>
        /// Chinese (Simplified).
        /// </summary>
        public const string ChineseSimplified = "zh-cn";
        /// <summary>
        /// Chinese (Traditional).
        /// </summary>
        public const string ChineseTraditional = "zh-tw";
        /// <summary>
        /// Croatian.
        /// </summary>
        public const string Croatian = "hr";
        /// <summary>
        /// Czech.
        /// </summary>
        public const string Czech = "cs";
        /// <summary>
        /// Danish.
        /// </summary>
        public const string Danish= "da";
        /// <summary>
        /// Dutch.
        /// </summary>
        public const string Dutch = "nl";
        /// <summary>
        /// Dutch (Belgium).
        /// </summary>
        public const string DutchBelgium = "nl-be";
        /// <summary>
        /// Dutch (Netherlands).
        /// </summary>
        public const string DutchNetherlands = "nl-nl";
        /// <summary>
        /// English.
        /// </summary>
        public const string English = "en";
        /// <summary>
        /// English (Australia).
        /// </summary>
        public const string EnglishAustralia = "en-au";
        /// <summary>
        /// English (Belize).
        /// </summary>
        public const string EnglishBelize = "en-bz";
        /// <summary>
        /// English (Canada).
        /// </summary>
        public const string EnglishCanada = "en-ca";
        /// <summary>
        /// English (Ireland).
        /// </summary>
        public const string EnglishIreland = "en-ie";
        /// <summary>
        /// English (Jamaica).
        /// </summary>
        public const string EnglishJamaica= "en-jm";
        /// <summary>
        /// English (New Zealand).
        /// </summary>
        public const string EnglishNewZealand = "en-nz";
        /// <summary>
        /// English (Phillipines).
        /// </summary>
        public const string EnglishPhillipines = "en-ph";
        /// <summary>
        /// English (South Africa).
        /// </summary>
        public const string EnglishSouthAfrica = "en-za";
        /// <summary>
        /// English (Trinidad).
        /// </summary>
        public const string EnglishTrinidad = "en-tt";
        /// <summary>
        /// English (United Kingdom).
        /// </summary>
        public const string EnglishUnitedKingdom = "en-gb";
        /// <summary>
        /// English (United States).
        /// </summary>
        public const string EnglishUnitedStates = "en-us";
        /// <summary>
        /// English (Zimbabwe).
        /// </summary>
        public const string EnglishZimbabwe = "en-zw";
        /// <summary>
        /// Estonian.
        /// </summary>
        public const string Estonian = "et";
        /// <summary>
        /// Faeroese.
        /// </summary>
        public const string Faeroese = "fo";
        /// <summary>
        /// Finnish.
        /// </summary>
        public const string Finnish = "fi";
        /// <summary>
        /// French.
        /// </summary>
        public const string French = "fr";
        /// <summary>
        /// French (Belgium).
        /// </summary>
        public const string FrenchBelgium = "fr-be";
        /// <summary>
        /// French (Canada).
        /// </summary>
        public const string FrenchCanada = "fr-ca";
        /// <summary>
        /// French (France).
        /// </summary>
        public const string FrenchFrance = "fr-fr";
        /// <summary>
        /// French (Luxembourg).
        /// </summary>
        public const string FrenchLuxembourg = "fr-lu";
        /// <summary>
        /// French (Monaco).
        /// </summary>
        public const string FrenchMonaco = "fr-mc";
        /// <summary>
        /// French (Switzerland).
        /// </summary>
        public const string FrenchSwitzerland = "fr-ch";
        /// <summary>
        /// Galician.
        /// </summary>
        public const string Galician = "gl";
        /// <summary>
        /// Gaelic.
        /// </summary>
        public const string Gaelic = "gd";
        /// <summary>
        /// German.
        /// </summary>
        public const string German = "de";
        /// <summary>
        /// German (Austria).
        /// </summary>
        public const string GermanAustria = "de-at";
        /// <summary>
        /// German (Germany).
        /// </summary>
        public const string GermanGermany = "de-de";
        /// <summary>
        /// German (Liechtenstein).
        /// </summary>
        public const string GermanLiechtenstein = "de-li";
        /// <summary>
        /// German (Luxembourg).
        /// </summary>
        public const string GermanLuxembourg = "de-lu";
        /// <summary>
        /// German (Switzerland).
        /// </summary>
        public const string GermanSwitzerland = "de-ch";
        /// <summary>
        /// Greek.
        /// </summary>
        public const string Greek = "el";
        /// <summary>
        /// Hawaiian.
        /// </summary>
        public const string Hawaiian = "haw";
        /// <summary>
        /// Hungarian.
        /// </summary>
        public const string Hungarian = "hu";
        /// <summary>
        /// Icelandic.
        /// </summary>
        public const string Icelandic = "is";
        /// <summary>
        /// Indonesian.
        /// </summary>
        public const string Indonesian = "in";
        /// <summary>
        /// Irish.
        /// </summary>
        public const string Irish = "ga";
        /// <summary>
        /// Italian.
        /// </summary>
        public const string Italian ="it";
        /// <summary>
        /// Italian (Italy).
        /// </summary>
        public const string ItalianItaly = "it-it";
        /// <summary>
        /// Italian (Switzerland).
        /// </summary>
        public const string ItalianSwitzerland = "it-ch";
        /// <summary>
        /// Japanese.
        /// </summary>
        public const string Japanese = "ja";
        /// <summary>
        /// Korean.
        /// </summary>
        public const string Korean = "ko";
        /// <summary>
        /// Macedonian.
        /// </summary>
        public const string Macedonian = "mk";
        /// <summary>
        /// Norwegian.
        /// </summary>
        public const string Norwegian = "no";
        /// <summary>
        /// Polish.
        /// </summary>
        public const string Polish = "pl";
        /// <summary>
        /// Portuguese.
        /// </summary>
        public const string Portuguese = "pt";
        /// <summary>
        /// Portuguese (Brazil).
        /// </summary>
        public const string PortugueseBrazil = "pt-br";
        /// <summary>
        /// Portuguese (Portugal).
        /// </summary>
        public const string PortuguesePortugal = "pt-pt";
        /// <summary>
        /// Romanian.
        /// </summary>
        public const string Romanian = "ro";
        /// <summary>
        /// Romanian (Moldova).
        /// </summary>
        public const string RomanianMoldova = "ro-mo";
        /// <summary>
        /// Romanian (Romania).
        /// </summary>
        public const string RomanianRomania = "ro-ro";
        /// <summary>
        /// Russian.
        /// </summary>
        public const string Russian = "ru";
        /// <summary>
        /// Russian (Moldova).
        /// </summary>
        public const string RussianMoldova = "ru-mo";
        /// <summary>
        /// Russian (Russia).
        /// </summary>
        public const string RussianRussia = "ru-ru";
        /// <summary>
        /// Serbian.
        /// </summary>
        public const string Serbian = "sr";
        /// <summary>
        /// Slovak.
        /// </summary>
        public const string Slovak = "sk";
        /// <summary>
        /// Slovenian.
        /// </summary>
        public const string Slovenian = "sl";
        /// <summary>
        /// Spanish.
        /// </summary>
        public const string Spanish = "es";
        /// <summary>
        /// Spanish (Argentina).
        /// </summary>
        public const string SpanishArgentina = "es-ar";
        /// <summary>
        /// Spanish (Bolivia).
        /// </summary>
        public const string SpanishBolivia = "es-bo";
        /// <summary>
        /// Spanish (Chile).
        /// </summary>
        public const string SpanishChile = "es-cl";
        /// <summary>
        /// Spanish (Colombia).
        /// </summary>
        public const string SpanishColombia = "es-co";
        /// <summary>
        /// Spanish (Costa Rica).
        /// </summary>
        public const string SpanishCostaRica = "es-cr";
        /// <summary>
        /// Spanish (Dominican Republic).
        /// </summary>
        public const string SpanishDominicanRepublic = "es-do";
        /// <summary>
        /// Spanish (Ecudor).
        /// </summary>
        public const string SpanishEcuador = "es-ec";
        /// <summary>
        /// Spanish (El Salvadour).
        /// </summary>
        public const string SpanishElSalvador = "es-sv";
        /// <summary>
        /// Spanish (Guatemala).
        /// </summary>
        public const string SpanishGuatemala = "es-gt";
        /// <summary>
        /// Spanish (Honduras).
        /// </summary>
        public const string SpanishHonduras = "es-hn";
        /// <summary>
        /// Spanish (Mexico).
        /// </summary>
        public const string SpanishMexico = "es-mx";
        /// <summary>
        /// Spanish (Nicaragua).
        /// </summary>
        public const string SpanishNicaragua = "es-ni";
        /// <summary>
        /// Spanish (Panama).
        /// </summary>
        public const string SpanishPanama = "es-pa";
        /// <summary>
        /// Spanish (Paraguay).
        /// </summary>
        public const string SpanishParaguay = "es-py";
        /// <summary>
        /// Spanish (Peru).
        /// </summary>
        public const string SpanishPeru = "es-pe";
        /// <summary>
        /// Spanish (Pueto Rico).
        /// </summary>
        public const string SpanishPuertoRico = "es-pr";
        /// <summary>
        /// Spanish (Spain).
        /// </summary>
        public const string SpanishSpain = "es-es";
        /// <summary>
        /// Spanish (Uruguay).
        /// </summary>
        public const string SpanishUruguay = "es-uy";
        /// <summary>
        /// Spanish (Venezuela).
        /// </summary>
        public const string SpanishVenezuela = "es-ve";
        /// <summary>
        /// Swedish.
        /// </summary>
        public const string Swedish = "sv";
        /// <summary>
        /// Swedish (Finland).
        /// </summary>
        public const string SwedishFinland= "sv-fi";
        /// <summary>
        /// Swedish (Sweden).
        /// </summary>
        public const string SwedishSweden = "sv-se";
        /// <summary>
        /// Turkish.
        /// </summary>
        public const string Turkish = "tr";
        /// <summary>
        /// Ukranian.
        /// </summary>
        public const string Ukranian = "uk";
    }
}
