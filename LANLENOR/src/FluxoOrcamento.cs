/*
 * Holds a process-wide switch that decides where the familia_maquina listings in classTblOrcamento
 * get their data, plus a fixed list of currencies for combo boxes. classTblOrcamento reads
 * FluxoOrcamento.Ativo at the start of consulta, consultaTotal and consultaPaginada. When it is
 * true they hand over to classTblOrcamentoDados; when it is false they run their own SQL.
 * MoedasDoMundo keeps two private arrays, and EmOrdemDeRelevancia joins them into a new list on
 * each call. Each item has the form "code|name" with a single pipe, so splitting on '|' gives the
 * code at index 0 and the name at index 1.
 */
using System.Collections.Generic;

namespace LANLENOR
{
    /// <summary>
    /// Flag central do FLUXO ORCAMENTO.
    /// Quando TRUE, as consultas leem do fluxo de orcamento em vez das tabelas mestre.
    /// Com FALSE o comportamento original (tabelas mestre) e preservado integralmente.
    /// </summary>
    internal static class FluxoOrcamento
    {
        /// <summary>
        /// The field is static and not readonly, so any code in the assembly can change it at
        /// runtime. It is read again on every call of the three listing methods, so a change
        /// affects the next query but not lists that were already returned. It starts as true, so
        /// by default the budget-flow source is used.
        /// </summary>
        internal static bool Ativo = true;
    }

    /// <summary>
    /// Lista compacta de moedas oficiais do mundo (ISO 4217), ordenadas
    /// por relevância comercial (USD, EUR, JPY, GBP, CNY, AUD, CAD, CHF, HKD, SGD primeiro;
    /// demais em ordem alfabética por código), para os combos de moeda. Formato
    /// de cada item: "XXX|Nome da moeda".
    /// </summary>
    internal static class MoedasDoMundo
    {
        /// <summary>
        /// These ten codes come first in the combined list, in exactly the order written here,
        /// because EmOrdemDeRelevancia copies them without sorting.
        /// </summary>
        private static readonly string[] MaisUsadas = new string[]
        {
            "USD|Dolar estadounidense", "EUR|Euro", "JPY|Yen japones", "GBP|Libra esterlina",
            "CNY|Yuan chino", "AUD|Dolar australiano", "CAD|Dolar canadiense",
            "CHF|Franco suizo", "HKD|Dolar de Hong Kong", "SGD|Dolar de Singapur"
        };

        /// <summary>
        /// Alphabetical order here is kept by hand, since nothing sorts at runtime. A new code must
        /// be inserted at its alphabetical place. None of the ten codes in MaisUsadas appears here,
        /// and adding one would make it show up twice in the result.
        /// </summary>
        private static readonly string[] Demais = new string[]
        {
            "AED|Dirham de los Emiratos", "AFN|Afgani afgano", "ALL|Lek albanes", "AMD|Dram armenio",
            "ANG|Florin antillano", "AOA|Kwanza angoleno", "ARS|Peso argentino", "AWG|Florin arubeno",
            "AZN|Manat azerbaiyano", "BAM|Marco convertible", "BBD|Dolar de Barbados", "BDT|Taka bangladesi",
            "BGN|Lev bulgaro", "BHD|Dinar bareini", "BIF|Franco burundes", "BMD|Dolar bermudeno",
            "BND|Dolar de Brunei", "BOB|Boliviano", "BRL|Real brasileno", "BSD|Dolar bahameno",
            "BTN|Ngultrum butanes", "BWP|Pula botsuana", "BYN|Rublo bielorruso", "BZD|Dolar beliceno",
            "CDF|Franco congoleno", "CLP|Peso chileno", "COP|Peso colombiano", "CRC|Colon costarricense",
            "CUP|Peso cubano", "CVE|Escudo caboverdiano", "CZK|Corona checa", "DJF|Franco yibutiano",
            "DKK|Corona danesa", "DOP|Peso dominicano", "DZD|Dinar argelino", "EGP|Libra egipcia",
            "ERN|Nakfa eritreo", "ETB|Birr etiope", "FJD|Dolar fiyiano", "FKP|Libra malvinense",
            "GEL|Lari georgiano", "GHS|Cedi ghanes", "GIP|Libra de Gibraltar", "GMD|Dalasi gambiano",
            "GNF|Franco guineano", "GTQ|Quetzal guatemalteco", "GYD|Dolar guyanes", "HNL|Lempira hondureno",
            "HRK|Kuna croata", "HTG|Gourde haitiano", "HUF|Forinto hungaro", "IDR|Rupia indonesia",
            "ILS|Nuevo shekel israeli", "INR|Rupia india", "IQD|Dinar iraqui", "IRR|Rial irani",
            "ISK|Corona islandesa", "JMD|Dolar jamaiquino", "JOD|Dinar jordano", "KES|Chelin keniano",
            "KGS|Som kirguis", "KHR|Riel camboyano", "KMF|Franco comorense", "KPW|Won norcoreano",
            "KRW|Won surcoreano", "KWD|Dinar kuwaiti", "KYD|Dolar caimanes", "KZT|Tenge kazajo",
            "LAK|Kip laosiano", "LBP|Libra libanesa", "LKR|Rupia de Sri Lanka", "LRD|Dolar liberiano",
            "LSL|Loti lesotense", "LYD|Dinar libio", "MAD|Dirham marroqui", "MDL|Leu moldavo",
            "MGA|Ariary malgache", "MKD|Denar macedonio", "MMK|Kyat birmano", "MNT|Tugrik mongol",
            "MOP|Pataca macaense", "MRU|Uguiya mauritana", "MUR|Rupia mauriciana", "MVR|Rufiyaa maldiva",
            "MWK|Kwacha malaui", "MXN|Peso mexicano", "MYR|Ringgit malayo", "MZN|Metical mozambiqueno",
            "NAD|Dolar namibio", "NGN|Naira nigeriana", "NIO|Cordoba nicaraguense", "NOK|Corona noruega",
            "NPR|Rupia nepali", "NZD|Dolar neozelandes", "OMR|Rial omani", "PAB|Balboa panameno",
            "PEN|Sol peruano", "PGK|Kina papu", "PHP|Peso filipino", "PKR|Rupia pakistani",
            "PLN|Zloty polaco", "PYG|Guarani paraguayo", "QAR|Rial catari", "RON|Leu rumano",
            "RSD|Dinar serbio", "RUB|Rublo ruso", "RWF|Franco ruandes", "SAR|Rial saudi",
            "SBD|Dolar salomonense", "SCR|Rupia seychelense", "SDG|Libra sudanesa", "SEK|Corona sueca",
            "SHP|Libra de Santa Elena", "SLE|Leone sierraleones", "SOS|Chelin somali", "SRD|Dolar surinames",
            "SSP|Libra sursudanesa", "STN|Dobra santotomense", "SVC|Colon salvadoreno", "SYP|Libra siria",
            "SZL|Lilangeni suazi", "THB|Baht tailandes", "TJS|Somoni tayiko", "TMT|Manat turcomano",
            "TND|Dinar tunecino", "TOP|Paanga tongano", "TRY|Lira turca", "TTD|Dolar de Trinidad y Tobago",
            "TWD|Nuevo dolar taiwanes", "TZS|Chelin tanzano", "UAH|Grivna ucraniana", "UGX|Chelin ugandes",
            "UYU|Peso uruguayo", "UZS|Som uzbeko", "VES|Bolivar venezolano", "VND|Dong vietnamita",
            "VUV|Vatu vanuatuense", "WST|Tala samoano", "XAF|Franco CFA BEAC", "XCD|Dolar del Caribe Oriental",
            "XOF|Franco CFA BCEAO", "XPF|Franco CFP", "YER|Rial yemeni", "ZAR|Rand sudafricano",
            "ZMW|Kwacha zambiano", "ZWL|Dolar zimbabuense"
        };

        /// <summary>Lista completa: 10 mais usadas primeiro, demais em ordem alfabética.</summary>
        internal static List<string> EmOrdemDeRelevancia()
        {
            // The capacity is set to the combined length of both arrays, so the two AddRange calls
            // fill the list without it having to grow.
            var lista = new List<string>(MaisUsadas.Length + Demais.Length);
            // MaisUsadas is added before Demais, which gives the ten relevance-ordered codes
            // followed by the alphabetical rest.
            lista.AddRange(MaisUsadas);
            lista.AddRange(Demais);
            // A new list is built on every call, so a caller can add, remove or reorder items
            // without touching the arrays or changing what later calls return.
            return lista;
        }
    }
}
