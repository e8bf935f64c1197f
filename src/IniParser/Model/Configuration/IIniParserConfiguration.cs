/*
 * Holds the settings an INI parser reads. Regexes and characters mark comments, sections and
 * key-value assignment. Switches cover keys outside sections, duplicate keys and duplicate
 * sections, throwing on errors and skipping invalid lines.
 */
using System;
using System.Text.RegularExpressions;

namespace IniParser.Model.Configuration
{
    /// <summary>
    /// Clone is redeclared with new, so callers get a typed configuration rather than the object
    /// that ICloneable returns.
    /// </summary>
    public interface IIniParserConfiguration : ICloneable
    {
        Regex CommentRegex { get; set; }
    	
        Regex SectionRegex { get; set; }
    	
        char SectionStartChar { get; set; }
    	
        char SectionEndChar { get; set; }
    	
        char CommentChar { get; set; }
    	
        char KeyValueAssigmentChar { get; set; }
        
        bool AllowKeysWithoutSection { get; set; }
    	
        bool AllowDuplicateKeys { get; set; }
    	
        bool OverrideDuplicateKeys { get; set; }
    	
        bool ThrowExceptionsOnError { get; set; }
    	
        bool AllowDuplicateSections { get; set; }
    	
        bool SkipInvalidLines { get; set; }
    	
        /// <summary>
        /// Allows cloning of a configuration object
        /// </summary>
        /// <returns>A new configuration object equal to the current one(in values, not reference)</returns>
        new IIniParserConfiguration Clone();
    }
}
