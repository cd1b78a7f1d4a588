/*
 * Holds the string keys for five notes fields. Each constant's value is spelled exactly like its
 * own name.
 */
namespace Dalrevo.Kanban.Dtos
{
    public static class KnownNotesFields
    {
        public const string RepairOrderNotes = "RepairOrderNotes";
        public const string CustomerConcerns = "CustomerConcerns";
        public const string CustomerNotes = "CustomerNotes";
        public const string VehicleNotes = "VehicleNotes";
        public const string Recommendations = "Recommendations";
    }
}
