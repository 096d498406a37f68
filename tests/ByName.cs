using System;
using System.Collections.Generic;
using System.Linq;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace MellaVio.Tests
{
	/// <summary>Runs a class's tests in the order of their names: the jobs build on each other
	/// in one session of the app, as its user's do.</summary>
	public class ByName : ITestCaseOrderer
	{
		public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
		{
			return testCases.OrderBy(c => c.TestMethod.Method.Name, StringComparer.Ordinal);
		}
	}
}
