/*
 * An attribute for methods and constructors that records a feature name and a code-rule type as a
 * string. The parameterless form gives an empty name and the text of CodeRuleType.Include. The two
 * constants give the names of the matching properties.
 */
using System;
using Norrovo.Engine.Internal;

namespace Slps.Engine.Internal
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public class InternalFeatureAttribute : Attribute
    {
        private readonly string m_featureName;
        private readonly string m_codeRuleType;

        public const string FEATURE_PROPERTY_NAME = "FeatureName";

        public const string CODE_RULE_TYPE_PROPERTY_NAME = "CodeRuleType";

        public InternalFeatureAttribute() : this(String.Empty)
        {
        }

        protected InternalFeatureAttribute(String featureName)
        {
            m_codeRuleType = Norrovo.Engine.Internal.CodeRuleType.Include.ToString();
            this.m_featureName = featureName;
        }

        public InternalFeatureAttribute(CodeRuleType codeRuleType) : this()
        {
            // this() has already set the empty name and Include, and only the rule type is
            // replaced here.
            m_codeRuleType = codeRuleType.ToString();
        }

        public string FeatureName
        {
            get { return m_featureName; }
        }

        public string CodeRuleType
        {
            get { return m_codeRuleType; }
        }
    }
}
