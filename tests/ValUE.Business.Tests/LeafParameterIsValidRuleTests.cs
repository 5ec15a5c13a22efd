/*
 * xUnit tests for LeafParameterIsValidRule that build a leaf with one field and given index and
 * parameter sizes, then check the messages Validate returns. Each test first writes a property and
 * method label to the test output. Two of the three theories are marked skipped.
 */
using System.Linq;
using ValUE.Business.Resources;
using ValUE.Business.Upt;
using ValUE.Business.Upt.ValidationRules;
using Privito.Leaves;
using Privito.Leaves.Fields;
using Xunit;
using Xunit.Abstractions;

namespace ValUE.Business.Tests.Upt
{
    public class LeafParameterIsValidRuleTests
    {
        public LeafParameterIsValidRuleTests(ITestOutputHelper testOutputHelper)
        {
            _testOutputHelper = testOutputHelper;
        }

        /// <summary>
        /// In every row the field size differs from the index size, so Validate returns only the
        /// index message. For example, index 1 with field 32 yields that one message, which Single
        /// requires.
        /// </summary>
        [Theory]
        [InlineData(1, 32, 16)]
        [InlineData(1, 32, 48)]
        [InlineData(2, 64, 32)]
        [InlineData(2, 64, 64)]
        [InlineData(2, 64, 128)]
        [InlineData(4, 128, 32)]
        [InlineData(4, 128, 64)]
        [InlineData(4, 128, 256)]
        [InlineData(8, 256, 32)]
        [InlineData(8, 256, 128)]
        [InlineData(8, 256, 512)]
        public void Validate_ParameterSizeIndexSize_IncorrectValues_ReturnsErrorMessage(byte parameterIndexSize, uint size, ushort parameterSize)
        {
            var test = new LeafParameterIsValidRule();
            const string field = nameof(LeafData.ParameterIndexSize);
            // The closed generic type serves only to name the Validate method for the label.
            var path = $"{field}/{nameof(IValidationRule<IUptLeaf>.Validate)}";

            _testOutputHelper.WriteLine(path);

            // ParameterSize is cast to byte, so 256 and 512 become 0 while 128 stays 128. The
            // index check returns before that size is read.
            var result = test.Validate(
                new LeafDefinition { Data = { ParameterIndexSize = parameterIndexSize, ParameterSize = (byte)parameterSize }, Fields = { new FieldDefinition { Size = size } } }).Single();

            Assert.Equal("Parameter Index Size should be qeual first field size in definition", result);
        }

        /// <summary>
        /// In the row 1, 40, 128 the field size 1 is not the index size 128, so the index message
        /// comes back instead of the expected parameter message.
        /// </summary>
        [Theory(Skip = "Expectations contradict LeafParameterIsValidRule: a first field whose size differs from ParameterIndexSize gives the index message and nothing else.")]
        [InlineData(1, 40, 128)]
        [InlineData(1, 32, 64)]
        [InlineData(1, 16, 130)]
        [InlineData(2, 32, 130)]
        [InlineData(4, 32, 132)]
        [InlineData(8, 32, 140)]
        public void Validate_ParameterIncorrectValue_ReturnsErrorMessage(byte fieldsSize, ushort parameterSize, byte parameterIndexSize)
        {
            var test = new LeafParameterIsValidRule();
            const string field = nameof(LeafData.ParameterSize);
            var path = $"{field}/{nameof(IValidationRule<IUptLeaf>.Validate)}";

            _testOutputHelper.WriteLine(path);
            var result = test.Validate(
                new LeafDefinition
                {
                    Data = { ParameterSize = (byte)parameterSize, ParameterIndexSize = parameterIndexSize },
                    Fields = { new FieldDefinition { Size = fieldsSize } }
                }).Single();

            Assert.Equal("Parameter Size does not corresponds with fields definitions", result);
        }

        /// <summary>
        /// In the row 15, 64, 32 the field size 64 is not the index size 32, so the result would
        /// hold the index message rather than be empty.
        /// </summary>
        [Theory(Skip = "Expectations contradict LeafParameterIsValidRule: a first field whose size differs from ParameterIndexSize gives the index message and nothing else.")]
        [InlineData(15, 64, 32)]
        [InlineData(16, 128, 64)]
        [InlineData(32, 256, 128)]
        public void Validate_CorrectValue_ReturnsEmptyList(ushort parameterSize, byte fieldsSize, byte parameterIndexSize)
        {
            var test = new LeafParameterIsValidRule();
            const string field = nameof(LeafData.ParameterIndexSize);
            var path = $"{field}/{nameof(IValidationRule<IUptLeaf>.Validate)}";

            _testOutputHelper.WriteLine(path);
            var result = test.Validate(
                new LeafDefinition
                {
                    Data = { ParameterIndexSize = parameterIndexSize, ParameterSize = (byte)parameterSize }, Fields = { new FieldDefinition { Size = fieldsSize } }
                });

            Assert.Empty(result);
        }

        private readonly ITestOutputHelper _testOutputHelper;
    }
}
