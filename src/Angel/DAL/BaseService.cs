/*
 * Runs the named statements of SqlStatements on the database and provider named by the
 * AngelConnection entry. Queries go through GetResult, which fills a DataTable on a fresh
 * connection. Writes go through Execute, which runs each named statement with its value list in
 * one transaction. Bind turns each value list into @p0, @p1… parameters.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Angel.DAL.BaseDAL;

namespace Angel.DAL
{
    /// <summary>
    /// 数据访问：按名称执行SqlStatements中的语句。连接串与ADO.NET提供程序来自Web.config的
    /// connectionStrings["AngelConnection"]（提供程序在DbProviderFactories中注册）。
    /// </summary>
    public class BaseService
    {
        /// <summary>
        /// Open sets this field on every call, and GetResult reads it to build the adapter, so Open
        /// must run first.
        /// </summary>
        private DbProviderFactory factory;

        private DbConnection Open()
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["AngelConnection"];
            factory = DbProviderFactories.GetFactory(settings.ProviderName);
            DbConnection connection = factory.CreateConnection();
            connection.ConnectionString = settings.ConnectionString;
            connection.Open();
            return connection;
        }

        /// <summary>
        /// 执行命名查询
        /// </summary>
        public DataTable GetDataTableToID(string name)
        {
            return GetResult(SqlStatements.Get(name));
        }

        /// <summary>
        /// 执行命名查询，后接调用方的SQL片段
        /// </summary>
        public DataTable GetDataTableToIDWhere(string name, string where)
        {
            // where is appended as raw SQL after a space, so "select * from" plus "AExam_Tiku
            // where ID=5" becomes one query. The statements ending in "from" need this to name a
            // table.
            return GetResult(SqlStatements.Get(name) + " " + where);
        }

        /// <summary>
        /// 执行SQL查询
        /// </summary>
        public DataTable GetResult(string sql)
        {
            using (DbConnection connection = Open())
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                DbDataAdapter adapter = factory.CreateDataAdapter();
                adapter.SelectCommand = command;
                DataTable dt = new DataTable();
                adapter.Fill(dt);
                return dt;
            }
        }

        /// <summary>
        /// 在一个事务中执行命名的增删改语句，返回影响的行数
        /// </summary>
        public int InsUpdDelDataTableToParam(Dictionary<string, List<object>> statements)
        {
            int rows = 0;
            // Row counts are summed over all statements: two deletes of 3 and 2 rows return 5.
            Execute(statements, command => rows += command.ExecuteNonQuery());
            return rows;
        }

        /// <summary>
        /// 执行命名的插入语句，返回新行的标识
        /// </summary>
        public object InsertGetIdentity(Dictionary<string, List<object>> statements)
        {
            object identity = null;
            Execute(statements, command =>
            {
                // The identity query is added to every statement in the dictionary, so identity
                // ends up holding the result of the last one run.
                command.CommandText += "; select SCOPE_IDENTITY()";
                identity = command.ExecuteScalar();
            });
            return identity;
        }

        private void Execute(Dictionary<string, List<object>> statements, Action<DbCommand> run)
        {
            using (DbConnection connection = Open())
            using (DbTransaction transaction = connection.BeginTransaction())
            {
                foreach (KeyValuePair<string, List<object>> statement in statements)
                {
                    using (DbCommand command = connection.CreateCommand())
                    {
                        // Each command must be enlisted in the open transaction. Providers such as
                        // SqlClient throw when a command runs without it on a connection that has
                        // one pending.
                        command.Transaction = transaction;
                        command.CommandText = SqlStatements.Get(statement.Key);
                        Bind(command, statement.Value);
                        run(command);
                    }
                }
                // If any statement throws, Commit is skipped and disposing the uncommitted
                // transaction rolls it back, so none of the batch is kept. Because keys are names,
                // one call runs each named statement at most once.
                transaction.Commit();
            }
        }

        /// <summary>
        /// 按顺序绑定@p0、@p1…；"in (@pN)"中的逗号分隔列表每个ID一个参数；{pN}处拼接调用方给出的SQL文本
        /// </summary>
        private static void Bind(DbCommand command, List<object> values)
        {
            // Value i fills {pi} if present, otherwise an "in (@pi)" list, otherwise plain @pi.
            // The closing \s*\) in the pattern keeps @p1 from matching inside "in (@p10)".
            for (int i = 0; i < values.Count; i++)
            {
                string name = "@p" + i;
                Regex inList = new Regex(@"in\s*\(\s*" + name + @"\s*\)", RegexOptions.IgnoreCase);
                if (command.CommandText.Contains("{p" + i + "}"))
                {
                    // Convert.ToString(null) gives an empty string, so a null value simply removes
                    // the placeholder.
                    command.CommandText = command.CommandText.Replace("{p" + i + "}", Convert.ToString(values[i]));
                }
                else if (inList.IsMatch(command.CommandText))
                {
                    // For @p0 the value "3, 7,9" becomes "in (@p0_0,@p0_1,@p0_2)", bound to the
                    // trimmed strings "3", "7" and "9". An empty value gives one parameter holding
                    // "".
                    string[] ids = Convert.ToString(values[i]).Split(',');
                    List<string> names = new List<string>();
                    for (int j = 0; j < ids.Length; j++)
                    {
                        names.Add(name + "_" + j);
                        AddParameter(command, name + "_" + j, ids[j].Trim());
                    }
                    command.CommandText = inList.Replace(command.CommandText, "in (" + string.Join(",", names) + ")");
                }
                else
                {
                    AddParameter(command, name, values[i]);
                }
            }
        }

        private static void AddParameter(DbCommand command, string name, object value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            // null is stored as DBNull.Value because providers such as SqlClient treat a parameter
            // whose Value is null as not supplied.
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }
    }
}
