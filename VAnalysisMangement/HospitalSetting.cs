/*
 * Carries the hospital name, address, telephone and logo path that the settings dialog edits.
 */
namespace VAnalysisMangement
{
    public class HospitalSetting
    {
        public string HospitalName { get; set; }

        public string HospitalAddress { get; set; }

        public string HospitalTelephone { get; set; }

        public string HospitalNameLogoFIlePath { get; set; }
    }
}
