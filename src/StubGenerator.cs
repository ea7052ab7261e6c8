using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

using SystemInterface.IO;

using DalrotroCore.Code;
using DalrotroCore.Code.Types;

namespace cstub
{
	public class StubGenerator
	{
		IFile _file;
		IStubHeaderGenerator _headerGenerator;
		IStubSourceGenerator _sourceGenerator;
		public StubGenerator(
			IFile file,
			IStubHeaderGenerator header_generator,
			IStubSourceGenerator source_generator)
		{
			_file = file;
			_headerGenerator = header_generator;
			_sourceGenerator = source_generator;
		}
		
		public void CreateHeaderFile(string file_name, LogicalStub stub)
		{
			if(string.IsNullOrEmpty(file_name))
				throw new ArgumentNullException("file_name");
			if(stub == null)
				throw new ArgumentNullException("stub");
			
			string guard_macro = "__" + stub.Name.ToUpper() + "_H__";
			
			List<string> output = new List<string>()
			{
				"/* AUTO GENERATED. DO NOT EDIT */",
			    "",
				string.Format("#ifndef {0}", guard_macro),
				string.Format("#define {0}", guard_macro),
				"",
				""
			};
            
            append_content(output, _headerGenerator.GenerateHeaderList(stub));
            append_content(output, _headerGenerator.GenerateConstantsList(stub));
            append_content(output, _headerGenerator.GenerateTypedefList(stub));
            append_content(output, _headerGenerator.GenerateExternedVariableList(stub));
            append_content(output, _headerGenerator.GenerateStubManagementRoutines(stub));
            append_content(output, _headerGenerator.GenerateRandomizationRoutines(stub));
            append_content(output, _headerGenerator.GenerateGetterSetterPairs(stub));
            append_content(output, _headerGenerator.GenerateServices(stub));
            append_content(output, _headerGenerator.GenerateReturningFunctions(stub));
            
            output.Add("#endif");
            
            file_name = Path.Combine(Path.GetDirectoryName(file_name), Path.GetFileNameWithoutExtension(file_name)) + ".h";
            _file.WriteAllLines(file_name, output.ToArray());
		}
		
		public void CreateSourceFile(string file_name, LogicalStub stub)
		{
			if(string.IsNullOrEmpty(file_name))
				throw new ArgumentNullException("file_name");
			if(stub == null)
				throw new ArgumentNullException("stub");
			
			string related_header_file = Path.GetFileNameWithoutExtension(file_name) + ".h";
			if(stub.Settings.Contains("relative_path"))
				related_header_file = Path.Combine(stub.Settings["relative_path"][0], related_header_file);
			
			List<string> output = new List<string>()
			{
				"/* AUTO GENERATED. DO NOT EDIT */",
			    "",
				"#include <" + related_header_file + ">"
			};
			
			append_content(output, _sourceGenerator.GenerateHeaderList(stub));
			append_content(output, _sourceGenerator.GenerateVariableList(stub));
            append_content(output, _sourceGenerator.GenerateStubManagementRoutines(stub));
            append_content(output, _sourceGenerator.GenerateRandomizationRoutines(stub));
            append_content(output, _sourceGenerator.GenerateGetterSetterPairs(stub));
            append_content(output, _sourceGenerator.GenerateServices(stub));
            append_content(output, _sourceGenerator.GenerateReturningFunctions(stub), true);
            
            if(output.Last() != "")
            	output.Add("");
            
            file_name = Path.Combine(Path.GetDirectoryName(file_name), Path.GetFileNameWithoutExtension(file_name)) + ".c";
			_file.WriteAllLines(file_name, output.ToArray());
		}
		
		static void append_content(List<string> old_content, string[] new_content, bool skip_white_space_lines = false)
		{
			if(new_content == null || new_content.Length == 0)
				return;
			
			old_content.AddRange(new_content);
			
			if(!skip_white_space_lines)
			{
				old_content.Add("");
	            old_content.Add("");
			}
		}
		
	}
}
