namespace VelsaVel.Views
{
    /// <summary>
    /// A grid row about one customer and vehicle, matched by the grid's filter.
    /// </summary>
    public interface IBaseCustomerViewModel
    {
        string CustomerName { get; }

        string VehicleDescription { get; }

        bool ContainsText(string[] terms);
    }
}
