/*
 * Copies a DataRow column into the entity property picked by a lambda; the column name defaults to
 * the property name.
 */
using DataModel;
using System;
using System.Data;
using System.Linq.Expressions;
using System.Reflection;

namespace DataModel
{
    public static class EntityHelper
    {
        public static bool AssignFromRow<T, TProp>(this T entity, Expression<Func<T, TProp>> propExpression, DataRow row, string fieldName = null) where T : Entity
        {
            var member = (((MemberExpression)((propExpression.Body))).Member as PropertyInfo);
            fieldName = fieldName ?? member.Name;
            // A null column leaves the property untouched and returns false.
            if (row.IsNull(fieldName)) return false;
            member.SetValue(entity, (TProp)row[fieldName]);
            return true;
        }
    }
}
