using System.Reflection;
using System.Runtime.CompilerServices;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Trace;

//****************************************************************
// Information about this assembly is defined by the following
// attributes. 
//
// change them to the information which is associated with the assembly
// you compile.

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.ModuleInformation
{
    /// <summary>Summary description for Assembly properties.
    /// </summary>
    internal class AssemblyProperties
    {
        /// <summary>The name of the company.
        /// Can not be empty.
        /// </summary>
        internal const string Company = "ZenbeFen GmbH";	
		
        /// <summary>The product name.
        /// Can not be empty.
        /// </summary>
        internal const string Product = "OneClickPrint.TitlePage";		
		
        /// <summary>The title of the assembly.
        /// Can not be empty.
        /// </summary>
        internal const string Title = "OneClickPrint.TitlePage";		
		
        /// <summary>The description of the assembly.
        /// Can not be empty.
        /// </summary>
        internal const string Description = "Contains implementation of the OneClickPrint.TitlePage CoDIA module.";

    }
}
