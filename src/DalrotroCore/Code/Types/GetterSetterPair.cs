namespace DalrotroCore.Code.Types
{
    /// <summary>
    /// A getter and a setter whose names differ only in "_get"/"_set", sharing one variable named
    /// without that key. The variable takes the getter's type when both sides match exactly,
    /// else the larger known base type of the two (the setter's on a tie or when neither is known).
    /// </summary>
    public class GetterSetterPair
    {
        public GetterSetterPair(FunctionPrototype getter, FunctionPrototype setter, string common_name)
        {
            Getter = new AccessorFunction(getter, new Variable(getter.ReturnFullType, common_name));
            Setter = new AccessorFunction(setter, setter.Parameters[0]);

            if(isExactMatch)
                CommonVariable = new Variable(Getter.Variable.TypeWithQualifiersAndPointers, common_name);
            else if(Getter.Variable.KnownSize > Setter.Variable.KnownSize)
                CommonVariable = new Variable(Getter.Variable.Type, common_name);
            else
                CommonVariable = new Variable(Setter.Variable.Type, common_name);
        }

        public AccessorFunction Getter { get; private set; }
        public AccessorFunction Setter { get; private set; }
        public Variable CommonVariable { get; private set; }

        public bool isExactMatch
        {
            get { return Getter.Variable.TypeWithQualifiersAndPointers == Setter.Variable.TypeWithQualifiersAndPointers; }
        }

        public bool isGetterVariableSmaller
        {
            get { return Getter.Variable.KnownSize < Setter.Variable.KnownSize; }
        }
    }
}
