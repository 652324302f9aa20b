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
            // Invariant names are upper-cased.
            Assert.AreEqual("ANAME", DbNamingUtil.GetInvariantName("aname"));
            // An already upper-case parameter name comes back unchanged; mixed case is
            // upper-cased.
            Assert.AreEqual("INV_PARAM", DbNamingUtil.GetInvariantParameterName("INV_PARAM"));
            Assert.AreEqual("INV_PARAM", DbNamingUtil.GetInvariantParameterName("Inv_Param"));
            // The alias for "aname" is "A_0", not the upper-cased name.
            Assert.AreEqual("A_0", DbNamingUtil.GetAliasFromName("aname"));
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
            Assert.AreEqual("ANAME", DbNamingUtil.GetAutoDispalyName("aname"));
            Assert.AreEqual("ANAME", DbNamingUtil.GetAutoDispalyName("AName"));
            Assert.AreEqual("ANAME", DbNamingUtil.GetAutoDispalyName("a_name"));
            Assert.AreEqual("ANAME", DbNamingUtil.GetAutoDispalyName("A_NAME"));
            // Leading and trailing underscores are dropped along with inner ones, and the result
            // is upper-cased.
            Assert.AreEqual("ANAME", DbNamingUtil.GetAutoDispalyName("_aNAme_"));
            Assert.AreEqual("TABALIAS.COLNAME", DbNamingUtil.GetAutoDispalyName("TABALIAS.colname"));
            // A lower-to-upper case boundary, like an underscore or an existing dot, splits the
            // alias from the column with a dot.
            Assert.AreEqual("TABALIAS.COLNAME", DbNamingUtil.GetAutoDispalyName("tabaliasColName"));
            Assert.AreEqual("TABALIAS.COLNAME", DbNamingUtil.GetAutoDispalyName("TabaliasColName"));
            Assert.AreEqual("TABALIAS.COLNAME", DbNamingUtil.GetAutoDispalyName("tabalias_colName"));
            Assert.AreEqual("TABALIAS.COLNAME", DbNamingUtil.GetAutoDispalyName("Tabalias_ColName"));
        }

        [Test]
        public void TestColumnNames()
        {
            Assert.IsTrue(DbNamingUtil.IsFullName("t.c"));
            // A trailing dot still counts as a full name; a leading dot does not.
            Assert.IsTrue(DbNamingUtil.IsFullName("T."));
            Assert.IsFalse(DbNamingUtil.IsFullName(".T"));
            Assert.IsFalse(DbNamingUtil.IsFullName(string.Empty));
            Assert.AreEqual("COL1", DbNamingUtil.GetShortColumnName("col1"));
            Assert.AreEqual("COL2", DbNamingUtil.GetShortColumnName("T.COL2"));
            // Only the last dot-separated segment is kept, however many qualifiers precede it.
            Assert.AreEqual("COL4", DbNamingUtil.GetShortColumnName("T.tabAlias.COL4"));
            // For "TableName" the table part comes out as "T", not the whole table name.
            Assert.AreEqual("T.COL3", DbNamingUtil.GetFullName("TableName", "col3"));
        }
    }
}
