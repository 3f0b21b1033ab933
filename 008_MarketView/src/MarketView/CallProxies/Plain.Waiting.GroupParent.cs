// Call proxies that wait for Group.Parent (004, package A's ViewCategoryType).
using DataModel;

namespace MarketView
{
    internal static class GroupDataQuery { internal static Group Invoke(INonVolatileSchemaManager data, Group group) => data.GetMappedGroup(group.Id); }

    internal static class SingletonMarker125 { internal static void Invoke(Group group, Group parent) => group.Parent = parent; }
}
