/*
 * Describes a country with a name and two codes; its flag URL is worked out from code on each
 * read.
 */
namespace BelroVik
{
    public class country
    {
        public string name { get; set; }
        
        public string code { get; set; }
        
        public string code2 { get; set; }

        public string flag
        {
            get
            {
                // Maps code to a flag code and builds a URL only when that is not null or empty.
                // Otherwise the result is null.
                var flag = CountriesModel.GetFlagCode(code);

                if (!string.IsNullOrEmpty(flag))
                    return CountriesModel.GetFlagUrl(flag);

                return null;
            }
        }

    }
}
