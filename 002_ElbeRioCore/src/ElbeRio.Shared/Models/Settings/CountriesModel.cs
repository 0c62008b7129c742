/*
 * Builds a country list and two US state dictionaries from packed constant strings when the class
 * is first used, then maps text naming a country or state to the two-letter code used in flag
 * image names. GetFlagCode tries every country first, matching alpha-3, alpha-2 or name without
 * regard to case, and only then US state abbreviations and names, all of which give "us".
 * GetFlagByIsoCode accepts alpha-2 codes alone, and GetFlagUrl turns a code into the image file
 * name. The lookups read only those three collections, which are built once, in declaration order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelroVik
{
    // Countries (ISO 3166-1) and US states, with the flag image of each (flag_{iso2}.png).
    public static class CountriesModel
    {
        // alpha-2|alpha-3|name per country (ISO 3166-1)
        const string CountryData =
            "af|AFG|Afghanistan;al|ALB|Albania;dz|DZA|Algeria;as|ASM|American Samoa;ad|AND|Andorra;ao|AGO|Angola;" +
            "ai|AIA|Anguilla;aq|ATA|Antarctica;ag|ATG|Antigua and Barbuda;ar|ARG|Argentina;am|ARM|Armenia;" +
            "aw|ABW|Aruba;au|AUS|Australia;at|AUT|Austria;az|AZE|Azerbaijan;bs|BHS|Bahamas;bh|BHR|Bahrain;" +
            "bd|BGD|Bangladesh;bb|BRB|Barbados;by|BLR|Belarus;be|BEL|Belgium;bz|BLZ|Belize;bj|BEN|Benin;" +
            "bm|BMU|Bermuda;bt|BTN|Bhutan;bo|BOL|Bolivia;bq|BES|Bonaire, Sint Eustatius and Saba;" +
            "ba|BIH|Bosnia and Herzegovina;bw|BWA|Botswana;bv|BVT|Bouvet Island;br|BRA|Brazil;" +
            "io|IOT|British Indian Ocean Territory;bn|BRN|Brunei Darussalam;bg|BGR|Bulgaria;bf|BFA|Burkina Faso;" +
            "bi|BDI|Burundi;cv|CPV|Cabo Verde;kh|KHM|Cambodia;cm|CMR|Cameroon;ca|CAN|Canada;" +
            "ky|CYM|Cayman Islands;cf|CAF|Central African Republic;td|TCD|Chad;cl|CHL|Chile;cn|CHN|China;" +
            "cx|CXR|Christmas Island;cc|CCK|Cocos (Keeling) Islands;co|COL|Colombia;km|COM|Comoros;cg|COG|Congo;" +
            "cd|COD|Congo, The Democratic Republic of the;ck|COK|Cook Islands;cr|CRI|Costa Rica;hr|HRV|Croatia;" +
            "cu|CUB|Cuba;cw|CUW|Curaçao;cy|CYP|Cyprus;cz|CZE|Czechia;ci|CIV|Côte d'Ivoire;dk|DNK|Denmark;" +
            "dj|DJI|Djibouti;dm|DMA|Dominica;do|DOM|Dominican Republic;ec|ECU|Ecuador;eg|EGY|Egypt;" +
            "sv|SLV|El Salvador;gq|GNQ|Equatorial Guinea;er|ERI|Eritrea;ee|EST|Estonia;sz|SWZ|Eswatini;" +
            "et|ETH|Ethiopia;fk|FLK|Falkland Islands (Malvinas);fo|FRO|Faroe Islands;fj|FJI|Fiji;fi|FIN|Finland;" +
            "fr|FRA|France;gf|GUF|French Guiana;pf|PYF|French Polynesia;tf|ATF|French Southern Territories;" +
            "ga|GAB|Gabon;gm|GMB|Gambia;ge|GEO|Georgia;de|DEU|Germany;gh|GHA|Ghana;gi|GIB|Gibraltar;" +
            "gr|GRC|Greece;gl|GRL|Greenland;gd|GRD|Grenada;gp|GLP|Guadeloupe;gu|GUM|Guam;gt|GTM|Guatemala;" +
            "gg|GGY|Guernsey;gn|GIN|Guinea;gw|GNB|Guinea-Bissau;gy|GUY|Guyana;ht|HTI|Haiti;" +
            "hm|HMD|Heard Island and McDonald Islands;va|VAT|Holy See (Vatican City State);hn|HND|Honduras;" +
            "hk|HKG|Hong Kong;hu|HUN|Hungary;is|ISL|Iceland;in|IND|India;id|IDN|Indonesia;ir|IRN|Iran;" +
            "iq|IRQ|Iraq;ie|IRL|Ireland;im|IMN|Isle of Man;il|ISR|Israel;it|ITA|Italy;jm|JAM|Jamaica;" +
            "jp|JPN|Japan;je|JEY|Jersey;jo|JOR|Jordan;kz|KAZ|Kazakhstan;ke|KEN|Kenya;ki|KIR|Kiribati;" +
            "kw|KWT|Kuwait;kg|KGZ|Kyrgyzstan;la|LAO|Laos;lv|LVA|Latvia;lb|LBN|Lebanon;ls|LSO|Lesotho;" +
            "lr|LBR|Liberia;ly|LBY|Libya;li|LIE|Liechtenstein;lt|LTU|Lithuania;lu|LUX|Luxembourg;mo|MAC|Macao;" +
            "mg|MDG|Madagascar;mw|MWI|Malawi;my|MYS|Malaysia;mv|MDV|Maldives;ml|MLI|Mali;mt|MLT|Malta;" +
            "mh|MHL|Marshall Islands;mq|MTQ|Martinique;mr|MRT|Mauritania;mu|MUS|Mauritius;yt|MYT|Mayotte;" +
            "mx|MEX|Mexico;fm|FSM|Micronesia, Federated States of;md|MDA|Moldova;mc|MCO|Monaco;mn|MNG|Mongolia;" +
            "me|MNE|Montenegro;ms|MSR|Montserrat;ma|MAR|Morocco;mz|MOZ|Mozambique;mm|MMR|Myanmar;na|NAM|Namibia;" +
            "nr|NRU|Nauru;np|NPL|Nepal;nl|NLD|Netherlands;nc|NCL|New Caledonia;nz|NZL|New Zealand;" +
            "ni|NIC|Nicaragua;ne|NER|Niger;ng|NGA|Nigeria;nu|NIU|Niue;nf|NFK|Norfolk Island;kp|PRK|North Korea;" +
            "mk|MKD|North Macedonia;mp|MNP|Northern Mariana Islands;no|NOR|Norway;om|OMN|Oman;pk|PAK|Pakistan;" +
            "pw|PLW|Palau;ps|PSE|Palestine, State of;pa|PAN|Panama;pg|PNG|Papua New Guinea;py|PRY|Paraguay;" +
            "pe|PER|Peru;ph|PHL|Philippines;pn|PCN|Pitcairn;pl|POL|Poland;pt|PRT|Portugal;pr|PRI|Puerto Rico;" +
            "qa|QAT|Qatar;ro|ROU|Romania;ru|RUS|Russian Federation;rw|RWA|Rwanda;re|REU|Réunion;" +
            "bl|BLM|Saint Barthélemy;sh|SHN|Saint Helena, Ascension and Tristan da Cunha;" +
            "kn|KNA|Saint Kitts and Nevis;lc|LCA|Saint Lucia;mf|MAF|Saint Martin (French part);" +
            "pm|SPM|Saint Pierre and Miquelon;vc|VCT|Saint Vincent and the Grenadines;ws|WSM|Samoa;" +
            "sm|SMR|San Marino;st|STP|Sao Tome and Principe;sa|SAU|Saudi Arabia;sn|SEN|Senegal;rs|SRB|Serbia;" +
            "sc|SYC|Seychelles;sl|SLE|Sierra Leone;sg|SGP|Singapore;sx|SXM|Sint Maarten (Dutch part);" +
            "sk|SVK|Slovakia;si|SVN|Slovenia;sb|SLB|Solomon Islands;so|SOM|Somalia;za|ZAF|South Africa;" +
            "gs|SGS|South Georgia and the South Sandwich Islands;kr|KOR|South Korea;ss|SSD|South Sudan;" +
            "es|ESP|Spain;lk|LKA|Sri Lanka;sd|SDN|Sudan;sr|SUR|Suriname;sj|SJM|Svalbard and Jan Mayen;" +
            "se|SWE|Sweden;ch|CHE|Switzerland;sy|SYR|Syria;tw|TWN|Taiwan;tj|TJK|Tajikistan;tz|TZA|Tanzania;" +
            "th|THA|Thailand;tl|TLS|Timor-Leste;tg|TGO|Togo;tk|TKL|Tokelau;to|TON|Tonga;" +
            "tt|TTO|Trinidad and Tobago;tn|TUN|Tunisia;tm|TKM|Turkmenistan;tc|TCA|Turks and Caicos Islands;" +
            "tv|TUV|Tuvalu;tr|TUR|Türkiye;ug|UGA|Uganda;ua|UKR|Ukraine;ae|ARE|United Arab Emirates;" +
            "gb|GBR|United Kingdom;us|USA|United States;um|UMI|United States Minor Outlying Islands;" +
            "uy|URY|Uruguay;uz|UZB|Uzbekistan;vu|VUT|Vanuatu;ve|VEN|Venezuela;vn|VNM|Vietnam;" +
            "vg|VGB|Virgin Islands, British;vi|VIR|Virgin Islands, U.S.;wf|WLF|Wallis and Futuna;" +
            "eh|ESH|Western Sahara;ye|YEM|Yemen;zm|ZMB|Zambia;zw|ZWE|Zimbabwe;ax|ALA|Åland Islands";

        // abbreviation|name per US state (ISO 3166-2:US)
        const string StateData =
            "AK|Alaska;AL|Alabama;AR|Arkansas;AZ|Arizona;CA|California;CO|Colorado;CT|Connecticut;" +
            "DC|District of Columbia;DE|Delaware;FL|Florida;GA|Georgia;HI|Hawaii;IA|Iowa;ID|Idaho;IL|Illinois;" +
            "IN|Indiana;KS|Kansas;KY|Kentucky;LA|Louisiana;MA|Massachusetts;MD|Maryland;ME|Maine;MI|Michigan;" +
            "MN|Minnesota;MO|Missouri;MS|Mississippi;MT|Montana;NC|North Carolina;ND|North Dakota;NE|Nebraska;" +
            "NH|New Hampshire;NJ|New Jersey;NM|New Mexico;NV|Nevada;NY|New York;OH|Ohio;OK|Oklahoma;OR|Oregon;" +
            "PA|Pennsylvania;RI|Rhode Island;SC|South Carolina;SD|South Dakota;TN|Tennessee;TX|Texas;UT|Utah;" +
            "VA|Virginia;VT|Vermont;WA|Washington;WI|Wisconsin;WV|West Virginia;WY|Wyoming";

        /// <summary>
        /// Each ';'-separated entry is split on '|' and read as alpha-2, alpha-3, name, so names
        /// may hold commas: "cd|COD|Congo, The Democratic Republic of the" gives code2 "cd" and
        /// code "COD". An entry with fewer than three parts would throw while the type initializes,
        /// making the whole class unusable. The setter is public, so replacing Items changes what
        /// both lookup methods search.
        /// </summary>
        public static List<country> Items { get; set; } = CountryData.Split(';')
            .Select(c => c.Split('|'))
            .Select(c => new country { code2 = c[0], code = c[1], name = c[2] })
            .ToList();

        /// <summary>
        /// ToDictionary throws on a repeated abbreviation, so each one must appear only once in
        /// StateData. Keys stay uppercase and the default comparer is case-sensitive, which is why
        /// GetFlagCode upper-cases its input before ContainsKey.
        /// </summary>
        public static Dictionary<string, string> abbrevToState = StateData.Split(';')
            .Select(s => s.Split('|'))
            .ToDictionary(s => s[0], s => s[1]);

        /// <summary>
        /// Must stay below abbrevToState: static initializers run in text order, and if it were
        /// moved above, it would read a null field and fail type initialization. A repeated state
        /// name would throw here. Its keys keep their case, so GetFlagCode scans them
        /// case-insensitively instead of looking them up.
        /// </summary>
        public static Dictionary<string, string> stateToAbbrev = abbrevToState.ToDictionary(s => s.Value, s => s.Key);

        // The flag code (ISO alpha-2) of a country given by alpha-3/alpha-2 code or name, or of a US state.
        public static string GetFlagCode(string countryOrState)
        {
            // Null, empty or blank input gives null instead of throwing.
            if (string.IsNullOrWhiteSpace(countryOrState))
                return null;

            var value = countryOrState.Trim();
            // One pass checks alpha-3, alpha-2 and name together, so the first country in list
            // order that matches any of them wins, and countries win over states. "CA" equals
            // Canada's code2 "ca" ignoring case and returns "ca", not "us"; likewise "GA" gives
            // Gabon's "ga" and "Georgia" gives the country's "ge". Moving the state check above
            // this one would change those answers.
            var country = Items.FirstOrDefault(c => string.Equals(c.code, value, StringComparison.OrdinalIgnoreCase)
                || string.Equals(c.code2, value, StringComparison.OrdinalIgnoreCase)
                || string.Equals(c.name, value, StringComparison.OrdinalIgnoreCase));
            if (country != null)
                return country.code2;

            // Reached only when no country matched. "ny" is upper-cased to "NY" and found, giving
            // "us"; a full name such as "new york" is found by the case-insensitive scan. Every
            // state gives the one code "us".
            if (abbrevToState.ContainsKey(value.ToUpper()) || stateToAbbrev.Keys.Any(s => string.Equals(s, value, StringComparison.OrdinalIgnoreCase)))
                return "us";

            return null;
        }

        /// <summary>
        /// Accepts alpha-2 codes only: the input is trimmed and lower-cased, then compared exactly
        /// with code2, so " DE " gives "de" while "DEU" or "Germany" give null. A non-null result
        /// is the list's own code2, which equals the normalized input.
        /// </summary>
        public static string GetFlagByIsoCode(string iso)
        {
            if (string.IsNullOrWhiteSpace(iso))
                return null;

            var country = Items.FirstOrDefault(c => c.code2 == iso.Trim().ToLower());
            return country != null ? country.code2 : null;
        }

        /// <summary>
        /// The code is neither checked against the list nor guarded against null: a null code
        /// throws from ToLower, so pass only a non-null lookup result. "US" gives "flag_us.png".
        /// </summary>
        public static string GetFlagUrl(string code)
        {
            return string.Format("flag_{0}.png", code.ToLower());
        }
    }
}
