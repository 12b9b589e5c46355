/*
 * Checks how DataStorage.Load binds data-store base classes to plug-in classes. The first test
 * walks every public property of the loaded DataStorage type except Assembly and requires each one
 * to resolve to an instance from the XML plug-in assembly. The second test builds a temporary
 * application folder holding the service, its libraries, this test assembly and an emitted plug-in
 * with no types. It runs Load in a separate AppDomain based on that folder and reads back the
 * exception type and message that the callback stored as domain data.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using digiCentral.Tests.Shared;
using Xunit;

namespace digiCentral.Tests.DataStoreXML
{
    /// <summary>
    /// The service's DataStorage.Load with the XML plug-in beside digiCentral.exe (the fixture
    /// asserts its licence refusal), and with a plug-in that lacks a class.
    /// </summary>
    [Collection("Service")]
    public class LoadTests
    {
        [Fact]
        public void LoadFindsAPluginClassForEveryBase()
        {
            ServiceDataStore.EnsureLoaded();
            var plugin = typeof(digiCentral.DataStore.XML.ApplicationXML).Assembly;
            foreach (var property in ServiceDataStore.DataStorageType.GetProperties())
            {
                if (property.Name == "Assembly")
                    continue;
                var value = ServiceDataStore.Get<object>(property.Name);
                Assert.True(value != null && value.GetType().Assembly == plugin, property.Name);
            }
        }

        [Fact]
        public void PluginWithoutAClassForABaseIsReportedByName()
        {
            var folder = Path.Combine(Path.GetTempPath(), "digiCentral.Tests.DataStoreXML." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            AppDomain domain = null;
            try
            {
                // CodeBase is a URI, so converting it through Uri gives the local folder the
                // service's binaries were loaded from.
                var bin = Path.GetDirectoryName(new Uri(typeof(digiCentral.Service).Assembly.CodeBase).LocalPath);
                foreach (var name in new[] { "digiCentral.exe", "digiCentral.DataStore.dll", "Valnenix.System.dll", "Valnenix.Files.dll", "Valnenix.digiDevice.dll", "BouncyCastle.Crypto.dll" })
                    File.Copy(Path.Combine(bin, name), Path.Combine(folder, name));
                var tests = new Uri(typeof(InOtherDomain).Assembly.CodeBase).LocalPath;
                File.Copy(tests, Path.Combine(folder, Path.GetFileName(tests)));
                // A plug-in file that holds no data-store class at all.
                var empty = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("digiCentral.DataStore.Empty"), AssemblyBuilderAccess.Save, folder);
                empty.DefineDynamicModule("digiCentral.DataStore.Empty", "digiCentral.DataStore.Empty.dll");
                empty.Save("digiCentral.DataStore.Empty.dll");

                // ApplicationBase makes the new domain resolve digiCentral and the empty plug-in
                // from the temporary folder rather than from the test's own bin folder.
                domain = AppDomain.CreateDomain("MissingClass", null, new AppDomainSetup { ApplicationBase = folder });
                // The callback is a static method, so the other domain runs it without a target
                // object; results come back only through SetData and GetData.
                domain.DoCallBack(InOtherDomain.Load);

                Assert.True("ObveRix.DataStorageClassMissingException" == (string)domain.GetData("type"), (string)domain.GetData("message"));
                // The message names the base for which no class was found, here Application.
                Assert.Contains("Application", (string)domain.GetData("message"));
            }
            finally
            {
                // The domain is unloaded before the folder is deleted, since assemblies loaded
                // into it may otherwise keep their files in use.
                if (domain != null)
                    AppDomain.Unload(domain);
                Directory.Delete(folder, true);
            }
        }

        private static class InOtherDomain
        {
            public static void Load()
            {
                try
                {
                    // Invoke wraps whatever Load throws in a TargetInvocationException; the inner
                    // exception is the one the test inspects.
                    Assembly.Load("digiCentral").GetType("digiCentral.DataStorage").GetMethod("Load").Invoke(null, null);
                }
                catch (TargetInvocationException e)
                {
                    AppDomain.CurrentDomain.SetData("type", e.InnerException.GetType().FullName);
                    AppDomain.CurrentDomain.SetData("message", e.InnerException.Message);
                }
            }
        }
    }
}
