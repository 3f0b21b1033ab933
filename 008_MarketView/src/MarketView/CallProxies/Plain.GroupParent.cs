// Call proxies that set a group's mapped group (DataModel.Group.MappedGroup), for ViewCategoryType.
using DataModel;

namespace MarketView
{
    internal static class GroupDataQuery { internal static Group Invoke(INonVolatileSchemaManager data, Group group) => data.GetMappedGroup(group.Id); }

    internal static class CategoryQuery { internal static System.Collections.Generic.IEnumerable<Category> Invoke(INonVolatileSchemaManager data, long groupId, bool isAltGroup) => BusinessServer.MarketManager.Instance.GetCategoryByType(groupId, isAltGroup); }

    internal static class SingletonMarker125 { internal static void Invoke(Group group, Group parent) => group.MappedGroup = parent; }
}
