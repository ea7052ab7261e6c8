/*
 * Text pass that runs before parsing: removes every whole-word occurrence of each "strip" option
 * value from the source; stripping is its only transformation.
 */
using System;
using System.Text.RegularExpressions;
using DalrotroCore.Parsers;


namespace cstub.Transformers
{
    internal class CodeTransformer : TransformerBase, ICodeTransformer
    {

        #region Implements ICodeTransformer

        public string ApplyAllTransformations(string source_code, AllOptions settings)
            {
            return StripCode( source_code, settings );
            }

        public string StripCode( string source_code, AllOptions settings )
            {
            string[] stripables;
            if ( settings.TryGetValues( "strip", out stripables ) )
                source_code = strip_words( source_code, stripables );
            return source_code;
            }

        /// <summary>
        /// Blank entries are skipped and each word is trimmed and inserted into the regex as is,
        /// between \b anchors, so regex symbols in it act as pattern syntax. Stripping "__far"
        /// turns "int __far *p" into "int  *p".
        /// </summary>
        static string strip_words(string source_code, string[] words)
            {
            foreach ( var word in words )
                {
                if ( string.IsNullOrEmpty(word) || string.IsNullOrWhiteSpace(word) )
                    continue;
            
                source_code = Regex.Replace( source_code, "\\b"+word.Trim()+"\\b", String.Empty );
                }
            return source_code;
            }

        #endregion
        }
}
