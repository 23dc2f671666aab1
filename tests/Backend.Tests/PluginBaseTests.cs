/*
 * Checks how PluginBase.StoreExceptionDetails turns an exception chain into ErrorMessage. A Probe
 * subclass calls it with fixed method and stage names.
 */
using System;
using Calsavio.SqlMatcher.Plugin;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The error text rules of PluginBase that every failing job rests on.
    /// </summary>
    public class PluginBaseTests
    {
        private class Probe : PluginBase
        {
            public void Store(Exception ex)
            {
                this.StoreExceptionDetails("Method", "stage", ex);
            }
        }

        [Fact]
        public void StoreExceptionDetailsFollowsFiveInnerExceptions()
        {
            Exception ex = new Exception("e6");
            // This builds a chain from e0 (outermost) down to e6. The message keeps e0 and inner1
            // to inner5, ends with the <<Method;stage>> suffix, and drops e6.
            for (int i = 5; i >= 0; i--)
            {
                ex = new Exception("e" + i, ex);
            }
            Probe probe = new Probe();
            probe.Store(ex);

            Assert.True(probe.ErrorOccurred());
            Assert.StartsWith("e0 [System.Exception]\r\ninner1: e1 [System.Exception]", probe.ErrorMessage);
            Assert.EndsWith("inner5: e5 [System.Exception] <<Method;stage>>", probe.ErrorMessage);
            Assert.DoesNotContain("e6", probe.ErrorMessage);
            Assert.Equal("", probe.InnerErrorMessage);
        }
    }
}
