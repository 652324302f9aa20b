/*
 * Each test runs one library job against real framework objects: row contexts over data tables,
 * parameter dictionaries, read-only collections, the HTTP runtime cache, registry-backed settings,
 * dependency graphs, change-unit XML, privilege checks, exception messages, expression reflection,
 * embedded resources, regex rules, console printing, log properties and a timer. Tests that touch
 * process-wide state (the thread principal, Console.Out, the runtime cache, the registry) clear it
 * first or save it, then restore or remove it afterwards, so later tests do not see it. Two nested
 * private classes supply the cache item processor and a principal that carries privileges.
 */
namespace LorvoNo.Infrastructure.Utils.Tests
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Data;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.IO;
    using System.Security.Principal;
    using System.Text;
    using System.Threading;
    using System.Web;
    using Collections;
    using Context;
    using Dag;
    using NUnit.Framework;
    using Security;

    /// <summary>
    /// One test for each library job that the other fixtures leave out, with the rules it rests on.
    /// </summary>
    [TestFixture]
    public class LibraryJobsTest
    {
        /// <summary>
        /// Typed lookups read the row first and the parent after it; a DBNull cell hides the parent.
        /// </summary>
        [Test]
        public void ContextGetConvertsValuesFromRowAndParent()
        {
            // The parent alone has rate, so rate can only come from the parent; both tables have
            // qty and note, so the test can show the child's cells win.
            var parentTable = new DataTable();
            parentTable.Columns.Add("rate", typeof(decimal));
            parentTable.Columns.Add("qty");
            parentTable.Columns.Add("note");
            var table = new DataTable();
            table.Columns.Add("qty");
            table.Columns.Add("note");
            // The child row holds qty "5" and a DBNull note, and its context wraps the parent
            // row's context, which is where lookups go next.
            var context = new DataRowContext(new DataRowContext(parentTable.Rows.Add(1.5m, "9", "parent")), table.Rows.Add("5", DBNull.Value));

            // qty is the text "5" in the child and "9" in the parent, so getting 5 shows the child
            // is read first and its text is converted to int.
            Assert.AreEqual(5, context.Get<int>("qty"));
            // The child has no rate column, so this lookup falls through to the parent's decimal.
            Assert.AreEqual(1.5m, context.Get<decimal>("rate"));
            // A key found in neither row gives the supplied default.
            Assert.AreEqual(7, context.Get("missing", 7));
            // The parent holds "parent" for note, yet the default comes back: the child's DBNull
            // counts as no value and still stops the search.
            Assert.AreEqual("none", context.Get("note", "none"));
            // With the last argument true, a missing key throws instead of returning the default
            // 0.
            Assert.Throws<KeyNotFoundException>(() => context.Get("missing", 0, null, true));
        }

        /// <summary>
        /// EnsureGet converts like Get, but a missing key or a stored null throws.
        /// </summary>
        [Test]
        public void ParametersDictionaryEnsureGet()
        {
            // The "empty" entry exists but holds null, so the test can tell a stored null apart
            // from a missing key.
            var parameters = new ParametersDictionary { { "count", "3" }, { "rate", "1.5" }, { "empty", null } };

            Assert.AreEqual(3, parameters.EnsureGet<int>("count"));
            // Passing the invariant culture makes "1.5" read as one and a half whatever decimal
            // separator the current culture uses.
            Assert.AreEqual(1.5, parameters.EnsureGet<double>("rate", CultureInfo.InvariantCulture));
            Assert.Throws<KeyNotFoundException>(() => parameters.EnsureGet<int>("missing"));
            // Even for string, a type that could hold null, a stored null throws like a missing
            // key.
            Assert.Throws<KeyNotFoundException>(() => parameters.EnsureGet<string>("empty"));
        }

        /// <summary>
        /// MakeReadOnly turns the IsReadOnly answers of both collections to true.
        /// </summary>
        [Test]
        public void ReadOnlyCollectionsReportReadOnlyAfterMakeReadOnly()
        {
            // Both collections start writable, so the collection initializers can fill them.
            var list = new ReadOnlyList<int> { 1 };
            var dictionary = new ReadOnlyDictionary<string, int> { { "a", 1 } };
            Assert.IsFalse(((IList)list).IsReadOnly);
            Assert.IsFalse(((IDictionary)dictionary).IsReadOnly);

            list.MakeReadOnly();
            dictionary.MakeReadOnly();
            Assert.IsTrue(((IList)list).IsReadOnly);
            Assert.IsTrue(((ICollection<int>)list).IsReadOnly);
            Assert.IsTrue(((IDictionary)dictionary).IsReadOnly);
            Assert.IsTrue(((ICollection<KeyValuePair<string, int>>)dictionary).IsReadOnly);
        }

        /// <summary>
        /// The processor maps the key and builds a missing item once; an item of another type is
        /// built again.
        /// </summary>
        [Test]
        public void CacheFacadeBuildsMissingItemsThroughProcessor()
        {
            // The processor counts its builds in Built, which the asserts below read.
            var processor = new ListProcessor();
            CacheFacade cache = CacheFacade.GetCacheFacade(60, processor);
            // The runtime cache is shared by the whole process, so an entry left by an earlier run
            // is removed to make the first Get a miss.
            HttpRuntime.Cache.Remove("LibraryJobsTest.jobs");

            // The processor maps "jobs" to "LibraryJobsTest.jobs"; the first Get misses and builds
            // a list (Built becomes 1), the second finds that same object.
            object first = cache.Get("jobs");
            object second = cache.Get("jobs");
            Assert.AreSame(first, second);
            Assert.AreSame(first, HttpRuntime.Cache["LibraryJobsTest.jobs"]);
            Assert.AreEqual(1, processor.Built);

            // A string under the mapped key is not of OptionalItemType (List<int>), so the next
            // Get builds a new list and Built becomes 2.
            cache.Insert("LibraryJobsTest.jobs", "stale");
            Assert.IsInstanceOf<List<int>>(cache.Get("jobs"));
            Assert.AreEqual(2, processor.Built);

            // The prefix is given in lower case and the key in mixed case, so the removal is
            // expected to match prefixes without regard to case.
            cache.RemoveAllWithPrefix("libraryjobstest.");
            Assert.IsNull(HttpRuntime.Cache["LibraryJobsTest.jobs"]);
        }

        /// <summary>
        /// Values are stored under SOFTWARE\company\product and RemoveAll drops them.
        /// </summary>
        [Test]
        public void ApplicationSettingsStoreValuesInRegistry()
        {
            // A name that was set stays when the other one is missing.
            ApplicationSettings.CompanyName = null;
            ApplicationSettings.ProductName = "LibraryJobs";
            Assert.AreEqual("LibraryJobs", ApplicationSettings.ProductName);
            // Both names are set before any value is written, since they make up the registry path
            // the values go under.
            ApplicationSettings.CompanyName = "LorvoNoTests";

            ApplicationSettings.SetValue("Mode", "on");
            Assert.AreEqual("on", ApplicationSettings.GetValue("Mode", "off"));
            // After RemoveAll the value is gone, so GetValue falls back to its default "off".
            ApplicationSettings.RemoveAll();
            Assert.AreEqual("off", ApplicationSettings.GetValue("Mode", "off"));
            // A second RemoveAll, with nothing left to remove, must not throw, and it leaves no
            // test values in the registry.
            ApplicationSettings.RemoveAll();
        }

        /// <summary>
        /// The sort puts each vertex after its dependencies; undefined vertices and cycles throw.
        /// </summary>
        [Test]
        public void DirectedAcyclicGraphSortAndErrors()
        {
            // The chain is a depends on b and b on c, so the only valid order is c, b, a.
            var a = new Vertex<string>("a");
            var b = new Vertex<string>("b");
            var c = new Vertex<string>("c");
            a.AddDependency(b);
            b.AddDependency(c);

            CollectionAssert.AreEqual(new[] { c, b, a }, DirectedAcyclicGraphVerifier<string>.TopologicalSort(new List<Vertex<string>> { a, b, c }));
            // a sits at index 2 of the sorted list, and its Order reads 2.
            Assert.AreEqual(2, a.Order);

            // c is a dependency of b but is left out of the list, so verifying only a and b meets
            // an undefined vertex.
            Assert.Throws<InvalidOperationException>(() => DirectedAcyclicGraphVerifier<string>.Verify(new List<Vertex<string>> { a, b }));
            // The new dependency of c on a closes the cycle a -> b -> c -> a, which Verify reports
            // with the path in its message.
            c.AddDependency(a);
            var error = Assert.Throws<CyclicDependencyException>(() => DirectedAcyclicGraphVerifier<string>.Verify(a));
            StringAssert.Contains("'a -> b -> c'", error.Message);
        }

        /// <summary>
        /// The alias comes from the column name, values are encoded, and SkipOldValue hides the
        /// old value and its name.
        /// </summary>
        [Test]
        public void ChangeUnitAppendsXmlPresentation()
        {
            // The alias argument is null, so the alias is derived from the column name (dept_id
            // gives Dept below); "R&D" is the old value and an int array the new one.
            var unit = new ChangeUnit("dept_id", null, "R&D", new[] { 1 });
            unit.OldName = "Research";
            // NeedQueryNames is true here, while only the old name has been set.
            Assert.IsTrue(unit.NeedQueryNames);
            unit.NewName = "Sales";

            // The ampersand is encoded as &amp;, and the array is written as the text <array/>,
            // whose angle brackets are encoded too.
            Assert.AreEqual("<changeUnit columnName=\"dept_id\" alias=\"Dept\" oldValue=\"R&amp;D\" newValue=\"&lt;array/&gt;\" oldName=\"Research\" newName=\"Sales\"/>",
                unit.AppendXmlPresentation(new ChangeUnitSettings("DEPT"), new StringBuilder()).ToString());
            // With the fourth settings argument true, oldValue and oldName are left out while the
            // new value and name stay.
            Assert.AreEqual("<changeUnit columnName=\"dept_id\" alias=\"Dept\" newValue=\"&lt;array/&gt;\" newName=\"Sales\"/>",
                unit.AppendXmlPresentation(new ChangeUnitSettings("DEPT", null, false, true), new StringBuilder()).ToString());
            // A DBNull old value and a null new value leave no names to look up.
            Assert.IsFalse(new ChangeUnit("c", "C", DBNull.Value, null).NeedQueryNames);
        }

        /// <summary>
        /// A user passes when the privileges intersect; see PrivilegeUtil.UserHasPrivileges for
        /// the other branches.
        /// </summary>
        [Test]
        public void PrivilegesOfUserAreCheckedAgainstRequiredOnes()
        {
            // The names come back trimmed, since the principal's "Approve" below matches the "
            // Approve" after the comma.
            PrivilegeContainer required = PrivilegeUtil.FromCommaSeparatedList("Edit, Approve");
            // The thread principal is shared state, so it is saved here and restored in finally
            // even when the assert fails.
            IPrincipal saved = Thread.CurrentPrincipal;
            Thread.CurrentPrincipal = new PrivilegedPrincipal(true, "Approve");
            try
            {
                // This overload takes no principal and checks Thread.CurrentPrincipal, which holds
                // Approve, one of the required privileges.
                Assert.IsTrue(PrivilegeUtil.UserHasPrivileges(required));
            }
            finally
            {
                Thread.CurrentPrincipal = saved;
            }
            // Read shares nothing with Edit and Approve, so the check fails.
            Assert.IsFalse(PrivilegeUtil.UserHasPrivileges(new PrivilegedPrincipal(true, "Read"), required));
            // A principal holding PrivilegeUtil.All passes without holding any required privilege
            // by name.
            Assert.IsTrue(PrivilegeUtil.UserHasPrivileges(new PrivilegedPrincipal(true, PrivilegeUtil.All), required));
            // An empty identity name makes the principal unauthenticated, and it fails even though
            // it holds Edit.
            Assert.IsFalse(PrivilegeUtil.UserHasPrivileges(new PrivilegedPrincipal(false, "Edit"), required));
            // A GenericPrincipal is no IPrivilegeContainer, and the check lets it pass.
            Assert.IsTrue(PrivilegeUtil.UserHasPrivileges(new GenericPrincipal(new GenericIdentity("user"), null), required));
            // A list that is only a blank gives no required privileges, so even a null principal
            // passes.
            Assert.IsTrue(PrivilegeUtil.UserHasPrivileges((IPrincipal)null, PrivilegeUtil.FromCommaSeparatedList(" ")));
            Assert.IsTrue(PrivilegeContainer.Default.Privileges.Contains(Consts.IgnoreCodeErrorsPrivilege));
        }

        /// <summary>
        /// The first non-blank message of the inner chain is taken.
        /// </summary>
        [Test]
        public void ExceptionUtilTakesFirstNonBlankMessage()
        {
            // The outer message is a single space, so it is skipped and the inner one is taken.
            Assert.AreEqual("inner", ExceptionUtil.GetMessageFrom(new Exception(" ", new Exception("inner"))));
            // With no inner exception and only a blank message, the result falls back to text
            // starting with the exception's type name.
            StringAssert.StartsWith("System.Exception", ExceptionUtil.GetMessageFrom(new Exception(" ")));
            Assert.Throws<ArgumentNullException>(() => ExceptionUtil.GetMessageFrom(null));
        }

        /// <summary>
        /// Reflect reads methods and properties, boxed or not, out of expressions.
        /// </summary>
        [Test]
        public void ReflectReadsMembersFromExpressions()
        {
            Assert.AreEqual("Trim", Reflect.GetMethod<string>(s => s.Trim()).Name);
            Assert.AreEqual("Length", Reflect.GetProperty<string>(s => s.Length).Name);
            Assert.AreEqual("Message", Reflect.GetProperty<Exception>(e => e.Message).Name);
            // s.Trim() is a method call, so GetProperty rejects it.
            Assert.Throws<ArgumentException>(() => Reflect.GetProperty<string>(s => s.Trim()));
            // new object() calls no member of string, so GetMethod rejects it.
            Assert.Throws<ArgumentException>(() => Reflect.GetMethod<string>(s => new object()));
        }

        /// <summary>
        /// A resource is found beside a type's namespace and saved to a file; a missing one throws.
        /// </summary>
        [Test]
        public void ResourceUtilReadsResourceBesideType()
        {
            string path = Path.Combine(Path.GetTempPath(), "LibraryJobsTest.xml");
            // The file is deleted before and after, so a copy left from an earlier run cannot make
            // the content check pass.
            UnitTestFileManager.DeleteFile(path);
            // The resource is looked up beside SqlConnection's namespace, in that type's assembly.
            UnitTestFileManager.SaveResourceContent("SqlMetaData.xml", path, typeof(SqlConnection));
            StringAssert.Contains("MetaDataCollections", File.ReadAllText(path));
            UnitTestFileManager.DeleteFile(path);

            var error = Assert.Throws<ArgumentException>(() => ResourceUtil.GetResourceContent("None.xml", typeof(SqlConnection)));
            // The error message names the resource that was not found.
            StringAssert.Contains("None.xml", error.Message);
        }

        /// <summary>
        /// Emptiness checks and the read-only switch of name-value collections.
        /// </summary>
        [Test]
        public void CollectionUtilChecksAndSwitchesReadOnly()
        {
            Assert.IsTrue(CollectionUtil.IsNullOrEmpty(null));
            Assert.IsTrue(CollectionUtil.IsNullOrEmpty(new int[0]));
            Assert.IsFalse(CollectionUtil.IsNullOrEmpty(new[] { 1 }));
            Assert.IsTrue(CollectionUtil.IsAllElementsIsNull(new string[] { null, null }));
            Assert.IsFalse(CollectionUtil.IsAllElementsIsNull(new[] { null, "x" }));

            var values = new NameValueCollection();
            // While the flag is on, Add throws NotSupportedException; turning it off lets Add work
            // again.
            CollectionUtil.SetReadOnly(values, true);
            Assert.Throws<NotSupportedException>(() => values.Add("a", "b"));
            CollectionUtil.SetReadOnly(values, false);
            values.Add("a", "b");
            Assert.AreEqual("b", values["a"]);
        }

        /// <summary>
        /// Named rules validate input; an unknown rule throws.
        /// </summary>
        [Test]
        public void RegexLibraryValidatesByRuleName()
        {
            Assert.IsTrue(RegexLibrary.Validate("EmailAddress", "ivan.petrov@example.com"));
            Assert.IsFalse(RegexLibrary.Validate("EmailAddress", "ivan.petrov@"));
            Assert.IsTrue(RegexLibrary.Validate("URL", "https://example.com:8080/reports"));
            // A null input fails validation rather than throwing.
            Assert.IsFalse(RegexLibrary.Validate("Password", null));
            Assert.IsFalse(RegexLibrary.ContainsRegex("Zip"));
            // Zip is no known rule: ContainsRegex reports false while GetRegex throws.
            Assert.Throws<ArgumentException>(() => RegexLibrary.GetRegex("Zip"));
        }

        /// <summary>
        /// Tables are printed with their header and rows; DBNull is marked and topRows limits the rows.
        /// </summary>
        [Test]
        public void DebugHelperPrintsTables()
        {
            var set = new DataSet();
            DataTable table = set.Tables.Add("people");
            table.Columns.Add("name");
            table.Columns.Add("age", typeof(int));
            table.Rows.Add("Ann", 30);
            // The second row has a DBNull age, so the DBNull marker can be seen in the output.
            table.Rows.Add("Bob", DBNull.Value);

            // Console.Out is swapped for string writers to capture each print and put back in
            // finally.
            TextWriter console = Console.Out;
            var all = new StringWriter();
            var top = new StringWriter();
            try
            {
                Console.SetOut(all);
                DebugHelper.PrintDataSetToConsole(set);
                Console.SetOut(top);
                // topRows is 1, so only Ann's row is printed and Bob must be absent; the header
                // gives each column's type.
                DebugHelper.PrintDataTableToConsole(table, true, 1);
            }
            finally
            {
                Console.SetOut(console);
            }
            StringAssert.Contains("DataTable: name = [people], rows = [2]", all.ToString());
            StringAssert.Contains("Ann\t30\t", all.ToString());
            StringAssert.Contains("Bob\t<DBNull>\t", all.ToString());
            StringAssert.Contains("age (type='System.Int32')", top.ToString());
            StringAssert.DoesNotContain("Bob", top.ToString());
        }

        /// <summary>
        /// The log properties print the domain, the library assembly and, outside a request, no URL.
        /// </summary>
        [Test]
        public void RuntimePropertiesPrintTheirValues()
        {
            Assert.AreEqual(AppDomain.CurrentDomain.FriendlyName, new AppDomainName().ToString());
            Assert.AreEqual(typeof(RawUrl).Assembly.FullName, new ExecutingAssembly().ToString());
            // Outside an HTTP request there is no raw URL, so the property prints null.
            Assert.IsNull(new RawUrl().ToString());
        }

        /// <summary>
        /// The counter's native stand-in reads the monotonic clock.
        /// </summary>
        [Test]
        public void PerfCounterMeasuresElapsedTime()
        {
            var counter = new PerfCounter();
            ((ITimer)counter).Start();
            Thread.Sleep(50);
            counter.Finish();
            // For a 50 ms sleep the test accepts 45 ms to 5 s, which leaves room for clock
            // granularity and a slow machine.
            Assert.GreaterOrEqual(counter.GetResult().TotalMilliseconds, 45);
            Assert.Less(counter.GetResult().TotalMilliseconds, 5000);
        }

        /// <summary>
        /// Maps each key under the "LibraryJobsTest." prefix, declares List&lt;int&gt; as the
        /// expected item type and counts its builds in Built.
        /// </summary>
        private sealed class ListProcessor : ICacheItemProcessor
        {
            public int Built;

            public Type OptionalItemType
            {
                get { return typeof(List<int>); }
            }

            public string GetCacheKey(string key)
            {
                return "LibraryJobsTest." + key;
            }

            public object ConstructItemIfNotInCache()
            {
                // Each new list holds the updated count, so items from successive builds differ.
                return new List<int> { ++Built };
            }
        }

        /// <summary>
        /// A GenericPrincipal that also carries privileges; an empty identity name makes it
        /// unauthenticated.
        /// </summary>
        private sealed class PrivilegedPrincipal : GenericPrincipal, IPrivilegeContainer
        {
            private readonly StringSet privileges;

            public PrivilegedPrincipal(bool authenticated, params string[] privileges)
                : base(new GenericIdentity(authenticated ? "user" : string.Empty), null)
            {
                this.privileges = new StringSet(privileges);
            }

            public StringSet Privileges
            {
                get { return privileges; }
            }
        }
    }
}
