namespace DataModel
{
	using System;
	using System.Collections.Generic;
	using System.Text;

    /// <summary>
    /// Builds a SQL WHERE text from field, value and operator triples. Field names and operators
    /// are inserted as given; only string values are quoted.
    /// </summary>
    public class WhereBuilder
    {
        List<string> whereList = new List<string>();

        public WhereBuilder()
        {
        }

        public WhereBuilder(string fieldName, object fieldValue, string fieldOperation)
        {
            Reset(fieldName, fieldValue, fieldOperation);
        }

        public override string ToString()
        {
            if (whereList.Count == 0)
            {
                // An empty builder yields a clause that matches every row with an Id, so callers
                // can always append the result after WHERE.
                return "[Id] IS NOT NULL";
            }

            StringBuilder sb = new StringBuilder();
            // Clauses are joined in the order they were added; each clause after the first carries
            // its own leading join word and spaces.
            foreach (string clause in whereList)
            {
                sb.Append(clause);
            }

            return (sb.ToString());
        }

        /// <summary>
        /// Add clause 
        /// </summary>
        /// <param name="join">AND or OR</param>
        /// <param name="name">field name</param>
        /// <param name="value">field value</param>
        /// <param name="operation">=, IS, !=, LIKE</param>
        public void AddClause(string join, string name, object value, string operation)
        {
            ToWhereList(name, value, operation, join);
        }

        public void Reset()
        {
            whereList.Clear();
        }

        /// <summary>
        /// Reset the where clause using parameters
        /// </summary>
        /// <param name="name">field name</param>
        /// <param name="value">field value</param>
        /// <param name="operation">=, IS, !=, LIKE</param>
        public void Reset(string name, object value, string operation)
        {
            whereList.Clear();
            // The first clause gets no join word; clauses added after it need one.
            ToWhereList(name, value, operation, "");
        }

        /// <summary>
        /// Reset the where clause to a symbol id
        /// </summary>
        /// <param name="symbolId">symbol id</param>
        public void CreateWhereSymbolId(long symbolId)
        {
            this.Reset("SymbolId", symbolId, "=");
        }

        /// <summary>
        /// Reset the where clause to a duration
        /// </summary>
        /// <param name="duration">bar duration</param>
        public void CreateWhereDuration(int duration)
        {
            this.Reset("Duration", duration, "=");
        }

        /// <summary>
        /// Reset the where clause to a symbol id and duration
        /// </summary>
        /// <param name="symbolId">symbol id</param>
        /// <param name="duration">bar duration</param>
        public void CreateWhereSymbolDuration(long symbolId, int duration)
        {
            this.Reset("SymbolId", symbolId, "=");
            // Gives "[SymbolId] = 7 AND [Duration] = 2" for symbol 7 and duration 2.
            this.AddClause("AND", "Duration", duration, "=");
        }

        private void ToWhereList(string fieldName, object fieldValue, string fieldOperation, string fieldJoin)
        {
            if (string.IsNullOrEmpty(fieldName))
            {
                // An empty field name adds a match-all clause, and the value and operator are
                // ignored.
                whereList.Add("[Id] IS NOT NULL");
                return;
            }
            else
            {
                // A null or empty value ignores the operator and becomes "[Name] IS NOT NULL".
                if (fieldValue == null || string.IsNullOrEmpty(fieldValue.ToString()))
                {
                    whereList.Add(string.Format("[{0}] IS NOT NULL", fieldName));
                    return;
                }
            }

            object value = fieldValue;
            // StartTime dates become an integer key and are not quoted. Every other date field
            // uses DateTime.ToString, which depends on the current culture, and is then quoted as
            // a string.
            if (fieldValue is DateTime)
            {
                // Some values are already converted to a string
                if (IsDateString(fieldName))
                {
                    value = fieldValue.ToString();
                }
                else
                {
                    value = Entity.ConvertDateToKey((DateTime)fieldValue);
                }
            }

            if (value is string)
            {
                // Single quotes are doubled so the value stays one SQL string literal: O'Neil
                // becomes 'O''Neil'.
                value = string.Format("'{0}'", value.ToString().Replace("'", "''"));
            }

            if (string.IsNullOrEmpty(fieldJoin))
            {
                whereList.Add(string.Format("[{0}] {1} {2}", fieldName, fieldOperation, value));
            }
            else
            {
                whereList.Add(string.Format(" {0} [{1}] {2} {3}", fieldJoin, fieldName, fieldOperation, value));
            }
        }

        private bool IsDateString(string fieldName)
        {
            // StartTime is the only field that stores dates as keys; every other name is treated
            // as a date string.
            if (fieldName == "StartTime")
            {
                return false;
            }

            return true;
        }
    }
}
