/*
 * Makes the inherited Android resource constants reachable as GardaNor.Resource.
 */
namespace GardaNor;

/// <summary>
/// The class adds no members of its own, so every member comes from the base.
/// </summary>
public class Resource : _Microsoft.Android.Resource.Designer.ResourceConstant
{
}
