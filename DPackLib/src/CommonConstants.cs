/*
 * Holds fixed paths built from one root folder, for the generator executable and this library's
 * DLL, plus the detector type names.
 */
using System;

namespace DPackLib
{
    public static class CommonConstants
    {         
        public static readonly string RootDir = @"c:\_Sam_test";
        public static readonly string GeneratorsPath = CommonConstants.RootDir + @"\Generators\Generators.exe";
        public static readonly string LibPath = CommonConstants.RootDir + @"\Generators\DPackLib.dll";

        public static String[] DetectorsTypes = { "Path","Speed", "Fuel", "Temperature", "Pilot"};
    }
}
