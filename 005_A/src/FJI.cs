/*
 * Static helpers used across the program. They cover IOKit calls for power assertions and registry
 * properties, null-tolerant string comparisons, path joining, and unique file naming within a
 * collection or folder. They also look up collections by title or path, match file extensions,
 * format byte sizes, and open a URL read from the main bundle's Info.plist. The assertion id is
 * static state shared by every call to I(bool).
 */
using System;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using MonoMac.Foundation;
using MonoMac.AppKit;
using System.IO;
using MonoMac.CoreFoundation;

namespace A
{
    internal static class FJI
    {
        [DllImport ("/System/Library/Frameworks/IOKit.framework/IOKit", EntryPoint = "IOPMAssertionRelease")]
        internal extern static int I(uint assertion);

        [DllImport ("/System/Library/Frameworks/IOKit.framework/IOKit", EntryPoint = "IOPMAssertionCreateWithName")]
        internal extern static int I(IntPtr type, uint level, IntPtr name, out IntPtr assertion);

        [DllImport ("/System/Library/Frameworks/IOKit.framework/IOKit", EntryPoint = "IOServiceGetMatchingService")]
        internal extern static uint I(uint masterPort, IntPtr matching);

        [DllImport ("/System/Library/Frameworks/IOKit.framework/IOKit", EntryPoint = "IOServiceMatching")]
        internal extern static IntPtr I([MarshalAs (UnmanagedType.LPStr)] string serviceName);

        [DllImport ("/System/Library/Frameworks/IOKit.framework/IOKit", EntryPoint = "IORegistryEntryCreateCFProperty")]
        internal extern static IntPtr Z(uint entry, IntPtr key, IntPtr allocator, uint options);

        [DllImport ("/System/Library/Frameworks/IOKit.framework/IOKit", EntryPoint = "IOObjectRelease")]
        internal extern static int Z(uint handle);

        private static string assertionType = MKI.I(19450);
        private static uint assertionLevel = 0xff;
        private static int successCode = 0;
        /// <summary>
        /// 0 means no power assertion is held. I(bool) sets it and clears it.
        /// </summary>
        private static uint assertionId = 0;

        /// <summary>
        /// Wraps type and name in CFStrings and passes their handles to
        /// IOPMAssertionCreateWithName. It returns that call's IOReturn code, where 0 means
        /// success.
        /// </summary>
        public static int Z(string type, uint level, string name, out IntPtr assertion)
        {
            var typeString = new CFString(type);

            var nameString = new CFString(name);

            assertion = IntPtr.Zero;

            return FJI.I(typeString.Handle, level, nameString.Handle, out assertion);
        }

        /// <summary>
        /// Reads one registry property of entry as text. The result is string.Empty unless the
        /// property exists and has at least one character.
        /// </summary>
        public static string I(uint entry, string key, CFAllocator allocator, uint options)
        {
            string value = string.Empty;
            var keyString = new CFString(key);
            // The property handle is wrapped as a CFString; a missing (null) or empty property
            // gives an empty string.
            IntPtr handle = FJI.Z(entry, keyString.Handle, allocator.Handle, options);
            var property = handle == IntPtr.Zero ? null : new CFString(handle);
            if (property != null && property.Length > 0)
            {
                value = property.ToString();
                property.Dispose();
            }
            return value;
        }

        /// <summary>
        /// Null and empty count as equal here, so I(null, "") is true. Any other pair is compared
        /// ordinally and exactly.
        /// </summary>
        public static bool I(string first, string second)
        {
            if (string.IsNullOrEmpty(first) && string.IsNullOrEmpty(second))
            {
                return true;
            }

            return string.Equals(first, second);
        }

        /// <summary>
        /// Both empty gives true, and both non-empty gives a StartsWith test. Exactly one empty
        /// goes to string.Equals, which gives false.
        /// </summary>
        public static bool Z(string value, string prefix)
        {
            if (string.IsNullOrEmpty(value) && string.IsNullOrEmpty(prefix))
            {
                return true;
            }

            if ((!string.IsNullOrEmpty(value)) && (!string.IsNullOrEmpty(prefix)))
            {
                return value.StartsWith(prefix);
            }

            return string.Equals(value, prefix);
        }

        /// <summary>
        /// MKI.I(19114) goes between the parts only when neither has '/' at the join. For example,
        /// "a/" and "b" give "a/b". If one part is null or empty, the other is returned as it is.
        /// </summary>
        public static string qg(string basePath, string relativePath)
        {
            if (!string.IsNullOrEmpty(basePath) && !string.IsNullOrEmpty(relativePath))
            {
                if ((basePath[basePath.Length - 1] != '/') && (relativePath[0] != '/'))
                {
                    return basePath + MKI.I(19114) + relativePath;
                }
                else
                {
                    return basePath + relativePath;
                }
            }
            
            return string.IsNullOrEmpty(basePath) ? relativePath : basePath;
        }

        // create a new name
        public static string qd(string fileName)
        {
            // The extension is split off first and added back last. A name matching MKI.I(19117)
            // has the number after its last '(' read and the MKI.I(19138) pattern removed. It then
            // gets MKI.I(19153), the number plus one, and MKI.I(19156) appended. Any other name
            // gets MKI.I(19159) appended.
            string extension = System.IO.Path.GetExtension(fileName);
            string name = System.IO.Path.GetFileNameWithoutExtension(fileName);

            if (Regex.IsMatch(name, MKI.I(19117)))
            {
                int number = 0;

                var parts = name.Split('(');
                if (parts.Length >= 2)
                {
                    string lastPart = parts[parts.Length - 1];
                    // A failed parse leaves number at 0, so the new number is 1.
                    var parsed = int.TryParse(lastPart.TrimEnd(')'), out number);
                }

                name = Regex.Replace(name, MKI.I(19138), String.Empty);

                ++number;
                name = name + MKI.I(19153) + number.ToString() + MKI.I(19156);
            }
            else
            {
                name = name + MKI.I(19159);
            }

            name = name + extension;
            return name;
        }

        /// <summary>
        /// Returns the first collection in device.LB whose title matches exactly (case-sensitive)
        /// or whose LB equals path ignoring case. Returns null when none match.
        /// </summary>
        public static QDI I(CBI device, string title, string path)
        {
            LDI library;

            library = device.LB;

            foreach (var collectionObject in library.MW)
            {
                var collection = FPI.I(collectionObject);
                if (string.Compare(collection.Title, title) != 0 && string.Compare(path, collection.LB, true) != 0)
                    continue;

                return collection;
            }

            return null;
        }

        /// <summary>
        /// Repeats full passes over the collection until one pass finds no KB equal to the name,
        /// ignoring case. Each hit renames through qd. A null collection returns the name
        /// unchanged.
        /// </summary>
        public static string I(QDI collection, string fileName)
        {
            string uniqueName = fileName;

            if (collection != null)
            {
                bool renamed = true;
                while (renamed)
                {
                    renamed = false;
                    foreach (var fileObject in collection.HBB)
                    {
                        var file = GPI.I(fileObject);

                        if (string.Compare(file.KB, uniqueName, true) == 0)
                        {
                            // The name can change part way through the loop, so the files are
                            // checked again against the new name.
                            uniqueName = qd(uniqueName);
                            renamed = true;
                        }
                    }
                }
            }

            return uniqueName;
        }

        /// <summary>
        /// Works like the QDI lookup above, but searches device.NB and compares titles ignoring
        /// case.
        /// </summary>
        public static CDI qi(CBI device, string title, string path)
        {
            ADI library;

            library = device.NB;

            foreach (var collectionObject in library.MW)
            {
                var collection = KPI.I(collectionObject);

                if (string.Compare(collection.Title, title, true) != 0 && string.Compare(path, collection.LB, true) != 0)
                    continue;

                return collection;
            }

            return null;
        }

        /// <summary>
        /// Uses the same repeat-until-clean renaming as the QDI overload, reading files through
        /// RPI.I.
        /// </summary>
        public static string I(CDI collection, string fileName)
        {
            string uniqueName = fileName;

            if (collection != null)
            {
                bool renamed = true;
                while (renamed)
                {
                    renamed = false;
                    foreach (var fileObject in collection.HBB)
                    {
                        var file = RPI.I(fileObject);

                        if (string.Compare(file.KB, uniqueName, true) == 0)
                        {
                            uniqueName = qd(uniqueName);
                            renamed = true;
                        }
                    }
                }
            }

            return uniqueName;
        }

        public static bool I(string[] extensions, string fileName)
        {
            // The extension is taken without its dot, so "clip.MP4" yields "MP4", and a name with
            // no extension yields "".
            var extension = System.IO.Path.GetExtension(fileName).TrimStart('.');
            return Array.Exists(extensions, delegate(string candidate) { return AB(candidate, extension); });
        }

        private static bool AB(string candidate, string extension)
        {
            if (ZLI.I(candidate, MKI.I(19166)))
            {
                return true;
            }

            // Besides the MKI.I(19166) candidate, which ZLI.I lets match any extension, the
            // comparison ignores case under the current culture.
            return String.Equals(candidate, extension, StringComparison.CurrentCultureIgnoreCase);
        }


        /// <summary>
        /// Returns the first path in directory that has no file yet. Numbering starts at 1 and is
        /// formatted by MKI.I(19169) before the extension.
        /// </summary>
        public static string qh(string directory, string fileName)
        {
            var name = System.IO.Path.GetFileNameWithoutExtension(fileName);
            string extension = System.IO.Path.GetExtension(fileName);
            string path = System.IO.Path.Combine(directory, fileName);

            int number = 0;
            while (System.IO.File.Exists(path))
            {
                ++number;
                path = System.IO.Path.Combine(directory, name + string.Format(MKI.I(19169), number) + extension);
            }
            
            return path;
        }

        /// <summary>
        /// A null, empty or missing path gives false. An existing file reports its Immutable
        /// attribute.
        /// </summary>
        private static bool qe(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            if (!System.IO.File.Exists(path))
            {
                return false;
            }
            var attributes = NSFileManager.DefaultManager.GetAttributes(path);

            return attributes.Immutable.Value;
        }

        /// <summary>
        /// Passing true releases the held assertion and resets the id. Passing false creates one
        /// only when none is held, so repeated false calls hold a single assertion. A non-zero
        /// result code is passed to BJI.I instead of being stored.
        /// </summary>
        public static void I(bool allowSleep)
        {
            if (allowSleep)
            {
                if (assertionId != 0)
                {
                    int releaseResult = FJI.I(assertionId);
                    assertionId = 0;
                }
            }
            else
                if (assertionId == 0)
            {
                // The starting value is replaced by the out parameter of Z.
                IntPtr assertion = new IntPtr(assertionId);
                int result = Z(assertionType, assertionLevel, MKI.I(19180), out assertion);

                if (result != successCode)
                {
                    BJI.I(string.Format(MKI.I(19229), result));
                }
                else
                {
                    assertionId = (uint)assertion.ToInt64();
                }
            }
        }

        /// <summary>
        /// Returns OKI.I when no IOKit service matches MKI.I(19296). Otherwise it reads the
        /// MKI.I(19341) property from the service, which can be empty, and then releases the
        /// service object.
        /// </summary>
        public static string AB()
        {
            string value = OKI.I;

            uint service;
            string serviceName = MKI.I(19296);
            service = I(0, I(serviceName));
            if (service != 0)
            {
                value = I(service, MKI.I(19341), CFAllocator.Default, 0);

                // release
                int releaseResult = Z(service);
                service = 0;
            }

            return value;
        }

        /// <summary>
        /// Linear scan; an empty array gives false.
        /// </summary>
        private static bool I(char character, char[] characters)
        {
            foreach (var candidate in characters)
            {
                if (character == candidate)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true for every path.
        /// </summary>
        public static bool Z(string path)
        {
            return true;
        }

        const long BinaryUnit = 1024;
        const long DecimalUnit = 1000;

        // this method returns a string of the indicated size with its unit
        internal static String BB(long size, long unit = BinaryUnit)
        {
            if ((unit != BinaryUnit) && (unit != DecimalUnit))
            {
                return MKI.I(19386);
            }

            long kilo = unit;
            long mega = kilo * unit;
            long giga = mega * unit;
            long tera = giga * unit;

            if (size == 0)
            {
                return MKI.I(19386);
            }

            if (size >= tera)
            {
                return (string.Format(MKI.I(19391), ((double)size / tera)) + MKI.I(19408));
            }
            else if (size >= giga)
            {
                if (size >= 100 * giga)
                {
                    return (string.Format(MKI.I(19391), ((double)size / giga)) + MKI.I(19413));
                }
                else
                {
                    return (string.Format(MKI.I(19418), ((double)size / giga)) + MKI.I(19413));
                }
            }
            else if (size >= mega)
            {
                if (size >= 100 * mega)
                {
                    return (string.Format(MKI.I(19391), ((double)size / mega)) + MKI.I(19437));
                }
                else
                {
                    return (string.Format(MKI.I(19418), ((double)size / mega)) + MKI.I(19437));
                }
            }
            else if (size >= kilo)
            {
                return (string.Format(MKI.I(19391), ((double)size / kilo)) + MKI.I(19442));
            }
            else
            {
                return (string.Format(MKI.I(19391), ((double)size)) + MKI.I(19447));
            }
        }
        
        /// <summary>
        /// Reads key from the main bundle's Info.plist. Only when UKI.I accepts the value against
        /// TKI.I is a URL built from it and opened through the shared workspace.
        /// </summary>
        public static void qf(string key)
        {
            NSString value = SKI.I(NSBundle.MainBundle.ObjectForInfoDictionary(key));

            if (UKI.I(value, TKI.I))
            {
                var url = new MonoMac.Foundation.NSUrl(VKI.I(value));
                
                if(url != null)
                {
                    var opened = NSWorkspace.SharedWorkspace.OpenUrl(new MonoMac.Foundation.NSUrl(VKI.I(value)));
                }
                
            }
        }
    }
}
