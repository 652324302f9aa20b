/*
 * Tests for keyed lists: HashedList refuses int keys and repeated values through IDictionary.Add,
 * ObjectList's indexer overwrites an existing key, and HashedList enumerates values in positional
 * order.
 */
using System;
using System.Collections;
using NUnit.Framework;

namespace LorvoNo.Infrastructure.Utils.Tests
{
    [TestFixture]
    public class HashedListTest
    {
        [Test]
        public void TestIntKeyException()
        {
            HashedList tmp = new HashedList();
            // Adding an int key through IDictionary throws ArgumentException.
            Assert.Throws<ArgumentException>(() => ((IDictionary)tmp).Add(20, 20));
        }
        [Test]
        public void TestUniqueValuesException()
        {
            HashedList tmp = new HashedList();
            ((IDictionary)tmp).Add("1", "1");
            // Key "2" is new but value "1" is already stored, so the add fails.
            Assert.Throws<ArgumentException>(() => ((IDictionary)tmp).Add("2", "1"));
        }
        [Test]
        public void TestAssign()
        {
            ObjectList tmp = new ObjectList();
            tmp.Add("1", "1");
            // Both assignments overwrite the one entry, so Count and the enumeration both stay at
            // 1.
            tmp["1"] = "2";
            tmp["1"] = "3";
            Assert.AreEqual("3", tmp["1"]);
            Assert.AreEqual(1, tmp.Count);
            int counter = 0;
            foreach (string item in tmp)
            {
                counter++;
            }
            Assert.AreEqual(1, counter);
        }
        [Test]
        public void TestEnumerator()
        {
            ArrayList a1 = new ArrayList();
            ArrayList a2 = new ArrayList();
            ArrayList a3 = new ArrayList();
            HashedList p = new HashedList();
            p.Add("1", "2").Add("2", "1");
            foreach (string item in p)
            {
                a1.Add(item);
            }
            for (int i = 0; i < p.Count; i++)
            {
                a2.Add(p[i]);
                // Add chains, putting keys "1" and "2" at positions 0 and 1, so a2 and a3 both
                // hold "2" then "1", the order foreach gave.
                a3.Add(p[(i + 1).ToString()]);
            }
            Assert.AreEqual(a1.Count, a2.Count);
            Assert.AreEqual(a3.Count, a2.Count);
            for (int i = 0; i < a1.Count; i++)
            {
                Assert.AreEqual(a1[i], a2[i]);
                Assert.AreEqual(a3[i], a2[i]);
            }
        }
    }
}
