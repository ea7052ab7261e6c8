/*
 * Edits a parsed stub in place before any code is generated, in three stages: first the header
 * list, then constant morphing through the injected morpher, then constant renumbering through an
 * assigner built on the same globber. Because morphing comes first, a constant turned into a
 * variable is no longer there to be renumbered.
 */
using System.Collections.Generic;
using System.Linq;

using DalrotroCore;
using DalrotroCore.Parsers;

namespace cstub.Transformers
{
    /// <summary>
    /// Applies, in order: --no_includes, --remove_includes, --morph and --morph_all, --assign and
    /// --assign_all. A bare option (no values) works on everything.
    /// </summary>
    public class LogicalTransformer : TransformerBase, ILogicalTransformer
    {
        IStubMorpher _morpher;
        IFileGlobber _globber;

        public LogicalTransformer(IStubMorpher morpher, IFileGlobber globber)
        {
            _morpher = morpher;
            _globber = globber;
        }

        public void ApplyAllTransformations(LogicalStub stub, AllOptions settings)
        {
            string[] values;
            if(settings.Contains("no_includes"))
                stub.HeaderFiles = new List<string>();
            // With no values the predicate is false for every file, so all headers go. Otherwise a
            // header is dropped when any glob matches it on its own: for example, b*.h drops
            // board.h and bus.h but keeps cfg.h.
            if(settings.TryGetValues("remove_includes", out values))
                stub.HeaderFiles = stub.HeaderFiles.Where(f => values.Length != 0
                    && !values.Any(g => _globber.ResolveFiles(new string[] { f }, g, string.Empty, true).Length > 0)).ToList();

            if(settings.TryGetValues("morph", out values))
                _morpher.MorphConstantsToVariables(stub, values);
            if(settings.Contains("morph_all"))
                _morpher.MorphConstantsToVariables(stub, new string[0]);

            StubConstantAssigner assigner = new StubConstantAssigner(_globber);
            if(settings.TryGetValues("assign", out values))
                assigner.AssignValues(stub, values, assign_from(settings));
            if(settings.Contains("assign_all"))
                assigner.AssignValues(stub, new string[0], assign_from(settings));
        }

        /// <summary>
        /// assign_from is tried before from, so it wins when both are given; with neither,
        /// numbering starts at 1.
        /// </summary>
        static int assign_from(AllOptions settings)
        {
            string[] values;
            if(settings.TryGetValues("assign_from", out values) || settings.TryGetValues("from", out values))
                return int.Parse(values[0]);
            return 1;
        }
    }
}
