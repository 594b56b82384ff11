/*
 * Reads the WAVE_API_KEY app setting once, when the class is initialized; null if missing.
 */
using System.Configuration;

namespace FT.TradingBL
{
    public static class ConfigManager
    {
        public static readonly string WAVE_API_KEY = ConfigurationManager.AppSettings["WAVE_API_KEY"];
    }
}
