/*
 * Pairs an Id with a Title; ToString returns Title, so list controls show it.
 */
namespace MediInfoSysModels
{
    public class SelectObj
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public override string ToString()
        {
            return Title;
        }
    }
}
