/*
 * Wraps a parsed C header (LogicalCHeader) with a name and an AllOptions settings object, and
 * exposes the header's lists through pass-through properties, so reading or assigning one reads or
 * replaces the header's own list. Derived views (expectation prototypes, returner variables, all
 * variables) are rebuilt as fresh lists on every read from ReturningFunctions and
 * ExternedVariables. Returner variables exist only after CreateReturnerVariableList has asked each
 * returning function to generate its variable. Assigning GetterSetterPairs also rebuilds
 * GetterSetterFunctions from the pairs. ShallowCopyFrom, Merge and Equals each work list by list
 * across all of these.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalrotroCore.Code.Types;
using DalrotroCore.Parsers;

namespace cstub
{
    public class LogicalStub
    {
        #region Construction

        /// <summary>
        /// Starts with an empty header and fresh settings; Name stays unset until assigned.
        /// </summary>
        public LogicalStub()
        {
            LogicalHeader = new LogicalCHeader();
            Settings = new AllOptions();
        }

        /// <summary>
        /// Wraps the given header object itself, so later writes through this stub's properties
        /// also change that header.
        /// </summary>
        public LogicalStub(LogicalCHeader header_file, String name)
        {
            Name = name;
            LogicalHeader = header_file;
            Settings = new AllOptions();
        }
        #endregion

        #region Properties

        public LogicalCHeader LogicalHeader { get; set; }

        public String Name { get; set; }
        /// <summary>
        /// Like the list properties below, this has no storage of its own: get and set go straight
        /// to LogicalHeader, and no list is copied.
        /// </summary>
        public List<String> HeaderFiles
            {
            get { return LogicalHeader.IncludedHeaderFiles             ; }
            set { LogicalHeader.IncludedHeaderFiles = value            ; }
            }

        public List<MacroConstant> Constants
            {
            get { return LogicalHeader.DeclaredConstants                  ; }
            set { LogicalHeader.DeclaredConstants = value                 ; }
            }

        public List<Typedef> TypeDefs
            {
            get { return LogicalHeader.DeclaredTypes                   ; }
            set { LogicalHeader.DeclaredTypes = value                  ;  }
            }

        public List<Variable> ExternedVariables
            {
            get { return LogicalHeader.ExternedVariables               ; }
            set { LogicalHeader.ExternedVariables = value              ;  }
            }

        public List<FunctionPrototype> Services
            {
            get { return LogicalHeader.Services                        ; }
            set { LogicalHeader.Services = value                       ;  }
            }

        public List<GetterSetterPair> GetterSetterPairs
            {
            get { return LogicalHeader.GetterSetterPairs              ; }
            // Assigning a new list regenerates GetterSetterFunctions; adding to or removing from
            // the existing list in place does not.
            set { LogicalHeader.GetterSetterPairs = value ; UpdateGetterSetterFunctions(); }
            }

        public List<FunctionPrototype> GetterSetterFunctions
            {
            get { return LogicalHeader.GetterSetterFunctions           ; }
            set { LogicalHeader.GetterSetterFunctions = value          ;  }
            }

        public List<ReturnerFunctionPrototype> ReturningFunctions
            {
            get { return LogicalHeader.ReturningFunctions           ; }
            set { LogicalHeader.ReturningFunctions = value          ;  }
            }

        /// <summary>
        /// Built anew on each read, in ReturningFunctions order; a null ReturningFunctions gives an
        /// empty list.
        /// </summary>
        public List<FunctionPrototype> ReturningFunctionsExpectationsPrototypes
            {
            get 
                { 
                var ret = new List < FunctionPrototype >();
                if (ReturningFunctions != null)
                    foreach ( var returner in ReturningFunctions )
                        ret.Add( returner.ReturnsFunction );

                return ret;
                }
            }

        /// <summary>
        /// Each entry is the variable that GenerateVariable attached to its returning function, so
        /// this view is filled in only after CreateReturnerVariableList.
        /// </summary>
        public List< Variable > ReturnerVariables
            {
            get
                {
                var ret = new List < Variable >();
                if ( ReturningFunctions != null )
                    foreach ( var returner in ReturningFunctions )
                        ret.Add( returner.Variable );

                return ret;
                }
            }

        /// <summary>
        /// Externed variables come first, then returner variables; getter/setter common variables
        /// are not included.
        /// </summary>
        public List< Variable > AllVariables
            {
            get
                { 
                var ret = new List <Variable >();
                ret.AddRange( ExternedVariables );
                ret.AddRange( ReturnerVariables );

                return ret;
                }
            }

        public AllOptions Settings { get; set ; }

        #endregion

        #region Methods

        /// <summary>
        /// Unlike the derived views above, this does not check ReturningFunctions for null.
        /// </summary>
        public void CreateReturnerVariableList()
            {
            foreach (var returning_function in ReturningFunctions)
                returning_function.GenerateVariable();
            }

        /// <summary>
        /// Each non-null pair contributes its getter and then its setter, so 3 pairs with one null
        /// yield 4 functions in pair order. The `as` cast gives a null entry for any Function that
        /// is not a FunctionPrototype.
        /// </summary>
        public void UpdateGetterSetterFunctions()
            {
            if ( GetterSetterPairs == null )
                return;
            
            var functions = new List< FunctionPrototype >();
        
            foreach ( var pair in GetterSetterPairs )
                {
                if ( pair == null )
                    continue;
                functions.Add( pair.Getter.Function as FunctionPrototype );
                functions.Add( pair.Setter.Function as FunctionPrototype );
                }
            GetterSetterFunctions = functions;
            }

        /// <summary>
        /// Only HeaderFiles gets a new list; every other list is the same object as in ref_stub, so
        /// adding to one stub's Constants changes the other's. Assigning GetterSetterPairs first
        /// rebuilds GetterSetterFunctions, and the next line then replaces that with ref_stub's own
        /// list. Settings are copied into the new stub's own AllOptions via CopyFrom.
        /// </summary>
        public static LogicalStub ShallowCopyFrom( LogicalStub ref_stub )
            {
            var new_stub = new LogicalStub();
            new_stub.Name             = ref_stub.Name             ;
            var new_header_files = new List < string >();
            new_header_files.AddRange( ref_stub.HeaderFiles );
            new_stub.HeaderFiles      = new_header_files          ;
            new_stub.Constants        = ref_stub.Constants        ;
            new_stub.ExternedVariables= ref_stub.ExternedVariables;
            new_stub.Services         = ref_stub.Services         ;
            new_stub.GetterSetterPairs= ref_stub.GetterSetterPairs;
            new_stub.GetterSetterFunctions = ref_stub.GetterSetterFunctions;
            new_stub.ReturningFunctions= ref_stub.ReturningFunctions;
            new_stub.Settings.CopyFrom( ref_stub.Settings );
            new_stub.TypeDefs               = ref_stub.TypeDefs            ;
        
            return new_stub;
            }

        /// <summary>
        /// Union keeps this stub's items first, then adds the other stub's items not already
        /// present, dropping duplicates on both sides: {"a.h","b.h"} with {"b.h","c.h"} gives
        /// {"a.h","b.h","c.h"}. Assigning GetterSetterPairs regenerates GetterSetterFunctions from
        /// the merged pairs; Name and Settings are left as they are.
        /// </summary>
        public void Merge( LogicalStub with_other )
            {
            HeaderFiles           = HeaderFiles          .Union(with_other.HeaderFiles          ).ToList();
            Constants             = Constants            .Union(with_other.Constants            ).ToList();
            TypeDefs              = TypeDefs             .Union(with_other.TypeDefs             ).ToList();
            ExternedVariables     = ExternedVariables    .Union(with_other.ExternedVariables    ).ToList();
            Services              = Services             .Union(with_other.Services             ).ToList();
            GetterSetterPairs     = GetterSetterPairs    .Union(with_other.GetterSetterPairs    ).ToList();
            ReturningFunctions    = ReturningFunctions   .Union(with_other.ReturningFunctions   ).ToList();
            }

        /// <summary>
        /// Lists are compared with SequenceEqual, so two stubs with the same items in a different
        /// order are not equal.
        /// </summary>
        public override bool Equals(object obj)
            {
            var other = obj as LogicalStub;
            if ( other == null )
                return false;

            return Name                  .Equals     (other.Name)    &&
                   Constants             .SequenceEqual(other.Constants)  &&
                   ExternedVariables     .SequenceEqual(other.ExternedVariables)   &&
                   GetterSetterFunctions .SequenceEqual(other.GetterSetterFunctions)   &&
                   GetterSetterPairs     .SequenceEqual(other.GetterSetterPairs)   &&
                   HeaderFiles           .SequenceEqual(other.HeaderFiles)   &&
                   ReturningFunctions    .SequenceEqual(other.ReturningFunctions)  &&
                   Services              .SequenceEqual(other.Services)  &&
                   TypeDefs              .SequenceEqual(other.TypeDefs)  &&
                   Settings              .Equals(other.Settings)
                   ;
            }

        #endregion
        }
}
