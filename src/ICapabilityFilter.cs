/// <summary>
/// Supplies a UnitController capability filter level.
/// </summary>
public interface ICapabilityFilter {
	UnitController.CapabilityFilterLevel getCapabilityFilter();
}
