// Stand-in for CloudOnce's cloud variables, a cloud-save and sign-in service: a plain stand-in that
// keeps the values on this machine for the run.
namespace Trollpants.CloudOnce
{
    public static class CloudVariables
    {
        public static int selectedTrack { get; set; }
        public static int selectedChampionship { get; set; }
        public static int selectedVehicle { get; set; }
    }
}
