using System.Data.Entity.Core.Objects;

namespace Lanrotec.Core.Data
{
    /// <summary>
    /// 实体集合的保存
    /// </summary>
    public static class ExObjectSet
    {
        /// <summary>
        /// 按键有记录时更新其值，否则添加；随即保存
        /// </summary>
        public static void AddOrUpdate<T>(this ObjectSet<T> set, T entity) where T : class
        {
            object existing;
            // CreateEntityKey needs the qualified set name "Container.Set". The key values come
            // from the entity.
            var key = set.Context.CreateEntityKey(set.EntitySet.EntityContainer.Name + "." + set.EntitySet.Name, entity);
            // Looks in the context cache first, then in the store. When found, the entity's scalar
            // values are copied onto the tracked object.
            if (set.Context.TryGetObjectByKey(key, out existing))
                set.ApplyCurrentValues(entity);
            else
                set.AddObject(entity);
            // Saves every pending change in the context, not only this entity.
            set.Context.SaveChanges();
        }
    }
}
