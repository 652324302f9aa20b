using System.Data.Common;
using NUnit.Framework;

namespace LorvoNo.Infrastructure.Utils.Tests
{
    /// <summary>
    /// DBNamingUtil unit tests.
    /// </summary>
    [TestFixture]
    public class DBNamingUtilTest
    {
        /// <summary>
        /// Tests invariant naming support methods.
        /// </summary>
        [Test]
        public void TestInvariantNames()
        {
            // Invariant names keep their case; parameter names get the "@" prefix.
            Assert.AreEqual("aname", DbNamingUtil.GetInvariantName("aname"));
            Assert.AreEqual("@INV_PARAM", DbNamingUtil.GetInvariantParameterName("INV_PARAM"));
            Assert.AreEqual("@Inv_Param", DbNamingUtil.GetInvariantParameterName("Inv_Param"));
            // The alias is the name without non-word characters, lower-cased.
            Assert.AreEqual("aname", DbNamingUtil.GetAliasFromName("aname"));
        }

        /// <summary>
        /// Tests GetAutoDispalyName method.
        /// </summary>
        [Test]
        public void TestGetAutoDispalyName()
        {
            // Empty input yields empty output rather than an error.
            Assert.AreEqual(string.Empty, DbNamingUtil.GetAutoDispalyName(string.Empty));
            Assert.AreEqual("ANAME", DbNamingUtil.GetAutoDispalyName("ANAME"));
            Assert.AreEqual("Aname", DbNamingUtil.GetAutoDispalyName("aname"));
            Assert.AreEqual("AName", DbNamingUtil.GetAutoDispalyName("AName"));
            Assert.AreEqual("A name", DbNamingUtil.GetAutoDispalyName("a_name"));
            Assert.AreEqual("A NAME", DbNamingUtil.GetAutoDispalyName("A_NAME"));
            // Leading and trailing underscores are trimmed away, and only the first letter is
            // upper-cased.
            Assert.AreEqual("ANAme", DbNamingUtil.GetAutoDispalyName("_aNAme_"));
            Assert.AreEqual("Colname", DbNamingUtil.GetAutoDispalyName("TABALIAS.colname"));
            // A lower-to-upper case boundary gets a space, unless the name already has spaces
            // from its underscores.
            Assert.AreEqual("Tabalias Col Name", DbNamingUtil.GetAutoDispalyName("tabaliasColName"));
            Assert.AreEqual("Tabalias Col Name", DbNamingUtil.GetAutoDispalyName("TabaliasColName"));
            Assert.AreEqual("Tabalias colName", DbNamingUtil.GetAutoDispalyName("tabalias_colName"));
            Assert.AreEqual("Tabalias ColName", DbNamingUtil.GetAutoDispalyName("Tabalias_ColName"));
            // The postfixes "_id", "_code" and "_num" are removed.
            Assert.AreEqual("Dept", DbNamingUtil.GetAutoDispalyName("dept_id"));
            Assert.AreEqual("Order", DbNamingUtil.GetAutoDispalyName("ORDER.order_num"));
        }

        [Test]
        public void TestColumnNames()
        {
            Assert.IsTrue(DbNamingUtil.IsFullName("t.c"));
            // Any dot makes a full name, leading or trailing.
            Assert.IsTrue(DbNamingUtil.IsFullName("T."));
            Assert.IsTrue(DbNamingUtil.IsFullName(".T"));
            Assert.IsFalse(DbNamingUtil.IsFullName(string.Empty));
            Assert.AreEqual("col1", DbNamingUtil.GetShortColumnName("col1"));
            Assert.AreEqual("COL2", DbNamingUtil.GetShortColumnName("T.COL2"));
            // Only the last dot-separated segment is kept, however many qualifiers precede it.
            Assert.AreEqual("COL4", DbNamingUtil.GetShortColumnName("T.tabAlias.COL4"));
            Assert.AreEqual("TableName.col3", DbNamingUtil.GetFullName("TableName", "col3"));
        }
    }
}
