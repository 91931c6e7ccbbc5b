/// <summary>
/// Told by the department picker which department was chosen; the index is into
/// Hospital.m_departments. Returns whether the choice was accepted.
/// </summary>
public interface SelectDepartmentListener
{
    bool OnDepartmentSelected(int index);
}
