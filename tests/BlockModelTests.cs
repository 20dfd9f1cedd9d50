// Tests of the block model: Blockly XML to blocks and back, JSON block definitions, the workspace's connection search.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using blockly;
using SimpleJSON;
using Xunit;

/// <summary>
/// The tests parse or build blocks directly through BlocklyXmlHelper, BlockFactory, BlockDefinition
/// and WorkSpace; Program and the Describe dump are shared, so the loading, write-back and reader
/// paths are all compared against one expected text.
/// </summary>
public class BlockModelTests
{
    // start block -> move -> repeat 3 { light -> turn } -> sticker; then a lone emoticon stack.
    const string Program =
        "<xml xmlns=\"http://www.w3.org/1999/xhtml\">" +
        "<block type=\"start_block\" id=\"st\" x=\"0\" y=\"0\"><next>" +
        "<block type=\"move\" id=\"mv\"><field name=\"DIRECTION\" editable=\"false\">forward</field><field name=\"STEPS\">2</field><next>" +
        "<block type=\"controls_repeat_ext\" id=\"rp\">" +
        "<value name=\"TIMES\"><shadow type=\"math_number\"><field name=\"NUM\">3</field></shadow></value>" +
        "<statement name=\"DO\">" +
        "<block type=\"light\" id=\"li\"><field name=\"COLOR\">red</field><next>" +
        "<block type=\"turn\" id=\"tu\"><field name=\"DIRECTION\">left</field><field name=\"DEGREES\">90</field></block>" +
        "</next></block></statement><next>" +
        "<block type=\"play_stickers\" id=\"sk\"><field name=\"STICKERVALUE\">star</field></block>" +
        "</next></block></next></block></next></block>" +
        "<block type=\"play_emoticons\" id=\"em\" x=\"40\" y=\"60\"><field name=\"EMOTICONVALUE\">happy</field></block>" +
        "</xml>";

    /// <summary>One line per block, depth-first: types, fields and statement nesting in order.</summary>
    static string Describe(List<Block> roots)
    {
        var sb = new StringBuilder();
        foreach (Block root in roots)
        {
            Describe(root, "", sb);
            // A bar ends each root stack so that two stacks cannot run together in the text;
            // Expected has two bars for Program's two roots.
            sb.Append("|");
        }
        return sb.ToString();
    }

    static void Describe(Block b, string indent, StringBuilder sb)
    {
        // Walks one stack's next chain at this indent; each input recurses with two more spaces,
        // so depth in the block tree shows as indentation.
        for (; b != null; b = b.getNextBlock())
        {
            sb.Append(indent).Append(b.mType).Append(b.isShadow() ? "(shadow)" : "");
            foreach (InputGroup g in b.inputGroup)
            {
                // Fields are printed on the block's own line and inputs on lines after it, so a
                // block's fields always come before its nested blocks in the dump.
                if (g.field != null) sb.Append(" ").Append(g.field.name).Append("=").Append(g.field.value);
            }
            sb.Append("\n");
            foreach (InputGroup g in b.inputGroup)
            {
                if (g.blockInputs == null) continue;
                sb.Append(indent).Append(" ").Append(g.blockInputs.type).Append(" ").Append(g.blockInputs.name).Append(":\n");
                // The attached block is preferred and the shadow is used only when nothing is
                // attached, so a value holding both prints only the real block.
                Describe(g.blockInputs.nextBlock ?? g.blockInputs.shadow, indent + "  ", sb);
            }
        }
    }

    /// <summary>
    /// Traced from Program: the TIMES value shows its shadow number 3 one level in, the DO
    /// statement lists light then turn, and play_stickers returns to the outer indent as the
    /// repeat's next block.
    /// </summary>
    const string Expected =
        "start_block\n" +
        "move DIRECTION=forward STEPS=2\n" +
        "controls_repeat_ext\n" +
        " value TIMES:\n" +
        "  math_number(shadow) NUM=3\n" +
        " statement DO:\n" +
        "  light COLOR=red\n" +
        "  turn DIRECTION=left DEGREES=90\n" +
        "play_stickers STICKERVALUE=star\n" +
        "|play_emoticons EMOTICONVALUE=happy\n|";

    [Fact]
    public void XmlLoadsStacksRepeatAndFields()
    {
        List<Block> roots = BlocklyXmlHelper.Instance.loadBlocksFromXml(Program);

        // One stack starts at the start block and the other is the lone emoticon block.
        Assert.Equal(2, roots.Count);
        Assert.Equal(Expected, Describe(roots));
        Block move = roots[0].getNextBlock();
        // Links run both ways: the block after the start block points back to it as its previous
        // block.
        Assert.Same(roots[0], move.getPreviousBlock());
        Block repeat = move.getNextBlock();
        // loopVariableSet edits the repeat count here; ConnectiojnManager.snapInternal replaces the last group.
        Assert.Equal("3", repeat.inputGroup[0].blockInputs.shadow.fields[0].value);
        Assert.Equal("DO", repeat.inputGroup[1].blockInputs.name);
        // The second root takes its position from its x and y attributes, 40 and 60.
        Assert.Equal(40f, roots[1].getPosition().x);
        Assert.Equal(60f, roots[1].getPosition().y);
    }

    [Fact]
    public void XmlWrittenBackReadsTheSame()
    {
        List<Block> roots = BlocklyXmlHelper.Instance.loadBlocksFromXml(Program);
        // In move, inputGroup[0] is DIRECTION and inputGroup[1] is STEPS, so this changes the
        // steps from 2 to 3 before writing.
        roots[0].getNextBlock().inputGroup[1].field.value = "3"; // an edit, as MoveSet makes

        BlocklyXmlHelper.writeToXmlImpl(roots);
        string xml = BlocklyXmlHelper.XMLstring;
        List<Block> again = BlocklyXmlHelper.Instance.loadBlocksFromXml(xml);

        // The written XML opens with a bare xml element, without the xmlns that Program carries,
        // and it still loads.
        Assert.StartsWith("<xml>", xml);
        Assert.Equal(Expected.Replace("STEPS=2", "STEPS=3"), Describe(again));
        // Ids survive the round trip: the third block of the first stack is still rp.
        Assert.Equal("rp", again[0].getNextBlock().getNextBlock().mId);
    }

    [Fact]
    public void FieldsAreVisibleAndEditableUnlessTheXmlSaysNot()
    {
        Block move = BlocklyXmlHelper.Instance.loadBlocksFromXml(Program)[0].getNextBlock();

        // In Program only DIRECTION carries editable="false"; STEPS has no such attribute and
        // keeps the editable default, and both fields stay visible.
        Assert.False(move.inputGroup[0].field.isEditable);
        Assert.True(move.inputGroup[0].field.isVisibe);
        Assert.True(move.inputGroup[1].field.isEditable);
    }

    [Fact]
    public void XmlReaderMethodLoadsTheSameStack()
    {
        XmlReader reader = XmlReader.Create(new StringReader(Program));
        // ReadToDescendant leaves the reader on the first block element, the start block, so
        // fromXml reads only that stack; this is why Expected is cut after its first bar.
        reader.ReadToDescendant("block");
        Block start = new BlockFactory().fromXml(reader, "block", false);

        Assert.Equal(Expected.Substring(0, Expected.IndexOf('|') + 1), Describe(new List<Block> { start }));
    }

    [Fact]
    public void BothXmlReadersApplyAttributesAndReadEmptyBlocks()
    {
        // Every flag attribute is given its non-default value so that each shows in the
        // single-line check, and the next block is self-closing to cover empty elements.
        const string xml = "<block type=\"move\" x=\"40\" y=\"60\" deletable=\"false\" editable=\"false\" movable=\"false\" disabled=\"true\"><next><block type=\"turn\"/></next></block>";
        Block read = new BlockFactory().fromXml(XmlReader.Create(new StringReader(xml)), "block", true);
        // The same string goes through both fromXml and loadBlocksFromXml, and both must give the
        // same flags, y position and next block.
        foreach (Block b in new[] { read, BlocklyXmlHelper.Instance.loadBlocksFromXml(xml)[0] })
        {
            Assert.Equal("True False False False 60 turn", $"{b.isDisabledBlock()} {b.isDeletable()} {b.isEditable()} {b.isMovable()} {b.getPosition().y} {b.getNextBlock().mType}");
        }
    }

    [Fact]
    public void XmlKeepsIdAndDecimalPositionUnderACommaCulture()
    {
        // Under de-DE a culture-aware format writes 1.5 as "1,5", so this checks that positions
        // are written and read independently of the current culture; the finally restores the
        // culture for later tests.
        CultureInfo was = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var block = new Block("b7");
            block.setPosition(1.5f, 2f);
            BlocklyXmlHelper.writeToXmlImpl(new List<Block> { block });

            Assert.Contains("id=\"b7\" x=\"1.5\"", BlocklyXmlHelper.XMLstring);
            Assert.Equal(1.5f, BlocklyXmlHelper.Instance.loadBlocksFromXml(BlocklyXmlHelper.XMLstring)[0].getPosition().x);
        }
        finally
        {
            CultureInfo.CurrentCulture = was;
        }
    }

    [Fact]
    public void XmlValueWithShadowAndBlockKeepsBoth()
    {
        Block repeat = BlocklyXmlHelper.Instance.loadBlocksFromXml(
            "<block type=\"controls_repeat_ext\"><value name=\"TIMES\"><shadow type=\"math_number\"><field name=\"NUM\">3</field></shadow>" +
            "<block type=\"math_number\"><field name=\"NUM\">5</field></block></value></block>")[0];
        Block_Inputs times = repeat.inputGroup[0].blockInputs;

        // The shadow keeps 3 and the attached block keeps 5; neither replaces the other.
        Assert.Equal("3 5", times.shadow.fields[0].value + " " + times.nextBlock.fields[0].value);
    }

    [Fact]
    public void FieldsAndInputsWriteTheirXml()
    {
        var input = new Inputs.InputValue("V", new List<Field>(), Inputs.ALIGN_LEFT, null);
        // The target is set by hand with no shadow, so the value input has an attached block to
        // write.
        input.getConnection().mTargetConnection = new Block().getOutputConnection(); // attached, no shadow
        var text = new StringBuilder();
        // Fragment conformance allows several top-level elements, because the fields and the input
        // are written with no root element.
        using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { ConformanceLevel = ConformanceLevel.Fragment }))
        {
            FieldColor.fromJson(JSON.Parse("{\"name\":\"C\",\"colour\":0}").AsObject).serialize(writer);
            new FieldAngle("A", 0).serialize(writer);
            input.serialize(writer, IOOptions.WRITE_ALL_DATA);
        }

        // The colour field with colour 0 and the angle field with 0 each write 0 as their value;
        // only the start of the value element is checked.
        Assert.StartsWith("<field name=\"C\">0</field><field name=\"A\">0</field><value", text.ToString());
    }

    [Fact]
    public void TemplateCopyKeepsItsStateAndOwnsItsFieldValues()
    {
        var source = new BlockTemplate().atPosition(3, 4).withFieldValue("A", "1");
        source.mMutation = "<mutation/>";
        // withFieldValue on the copy must not reach the source, so the source still holds only A,
        // while position and mutation are carried over.
        BlockTemplate copy = new BlockTemplate(source).withFieldValue("B", "2");

        Assert.Single(source.mFieldValues);
        Assert.Equal(3f, copy.mPosition.x);
        Assert.Equal("<mutation/>", copy.mMutation);
    }

    /// <summary>
    /// Two dropdowns and no input arguments, so the block built from it ends up with one dummy
    /// input holding both fields.
    /// </summary>
    const string MoveJson =
        "{\"type\":\"move\",\"message0\":\"move %1 %2\",\"args0\":[" +
        "{\"type\":\"field_dropdown\",\"name\":\"DIRECTION\",\"options\":[[\"Forward\",\"forward\"],[\"Backward\",\"backward\"]]}," +
        "{\"type\":\"field_dropdown\",\"name\":\"STEPS\",\"options\":[[\"1 step\",\"1\"],[\"2 steps\",\"2\"],[\"3 steps\",\"3\"]]}]," +
        "\"previousStatement\":true,\"nextStatement\":true,\"colour\":120}";

    [Fact]
    public void JsonDefinitionGivesArgsOptionsAndInputs()
    {
        var def = new BlockDefinition(MoveJson);

        Assert.Equal("move", def.mTypeName);
        // previousStatement and nextStatement give the two flags, and with no output key
        // mHasOutput stays false.
        Assert.True(def.mHasPrevious && def.mHasNext && !def.mHasOutput);
        Assert.Equal(2, def.args.Count);
        // The popups and toolbox show option [i][0] and store option [i][1].
        Assert.Equal("2 steps", (string)def.args[1]["options"][1][0]);
        Assert.True(def.args[1]["options"][1][1] == "2");
        Assert.Equal(2, def.fields_old.Count);
        Assert.Equal("DIRECTION", def.fields_old[0].mName);
        Assert.Equal(3, ((FieldDropdown)def.fields_old[1]).mOptions.mOptionList.Count);

        // The block gets one entry in its input list, a dummy input, because neither argument is
        // an input.
        var block = new Block(new BlockFactory(), def, "id", false);
        Assert.Single(block.mInputList);
        Assert.Equal(Inputs.TYPE_DUMMY, block.mInputList[0].getType());
    }

    [Fact]
    public void JsonDefinitionOfRepeatGivesValueAndStatementInputs()
    {
        var def = new BlockDefinition(
            "{\"type\":\"controls_repeat_ext\",\"message0\":\"repeat %1 times\"," +
            "\"args0\":[{\"type\":\"input_value\",\"name\":\"TIMES\",\"check\":\"Number\"}]," +
            "\"message1\":\"do %1\",\"args1\":[{\"type\":\"input_statement\",\"name\":\"DO\"}]," +
            "\"previousStatement\":true,\"nextStatement\":true}");

        List<Inputs> inputs = def.createInputList(new BlockFactory());

        Assert.Equal(Inputs.TYPE_VALUE, inputs.Find(i => i.mName == "TIMES").getType());
        Assert.Equal(Inputs.TYPE_STATEMENT, inputs.Find(i => i.mName == "DO").getType());
        // The DO input's connection is of the next type, so blocks plug into the statement with
        // their previous connection.
        Assert.Equal(Connection.CONNECTION_TYPE_NEXT, inputs.Find(i => i.mName == "DO").getConnection().getType());
    }

    [Fact]
    public void JsonDefinitionReadsExtensionsChecksAndFirstDropdownOption()
    {
        var def = new BlockDefinition(
            "{\"type\":\"t\",\"message0\":\"%1 %2\",\"args0\":[{\"type\":\"input_value\",\"name\":\"V\",\"check\":[\"Number\"]}," +
            "{\"type\":\"field_dropdown\",\"name\":\"D\",\"options\":[[\"One\",\"1\"],[\"Two\",\"2\"]]}],\"extensions\":[\"e1\",\"e2\"]}");
        // An output connection checked as String, offered to V, whose check array holds only
        // Number.
        var text = new Connection(Connection.CONNECTION_TYPE_OUTPUT, new[] { "String" });
        text.setBlock(new Block());

        Assert.Equal(new List<string> { "e1", "e2" }, def.mExtensionNames);
        // No value is given for D, so it takes the first option's stored value, 1, not its label
        // One.
        Assert.Equal("1", def.inGroups[0].field.value);
        // Checks are compared, and String does not match Number, so canConnect refuses the
        // connection.
        Assert.False(def.createInputList(new BlockFactory())[0].getConnection().canConnect(text));
    }

    [Fact]
    public void WorkspaceFindsNearestOpenNextConnection()
    {
        // Nothing in the scripts fills the workspace's connection lists, so this adds to them directly.
        FieldInfo listField = typeof(WorkSpace).GetField("mNextConnections", BindingFlags.NonPublic | BindingFlags.Static);
        // The list field is static, so it is read with a null instance and must be cleared
        // afterwards, or later tests would find these connections; the finally block does that.
        object nextList = listField.GetValue(null);
        MethodInfo add = nextList.GetType().GetMethod("addConnection");
        MethodInfo clear = nextList.GetType().GetMethod("clear");
        var workspace = new WorkSpace();
        try
        {
            // Measured from the dragged block's previous connection at (10,50), far is 20 units
            // away and near only 2; both are within the radius of 25, so near must win.
            var far = new Block(); far.getNextConnection().setPosition(10, 30);
            var near = new Block(); near.getNextConnection().setPosition(10, 48);
            foreach (Block b in new[] { near, far }) add.Invoke(nextList, new object[] { b.getNextConnection() });

            var dragged = new Block(); dragged.getPreviousConnection().setPosition(10, 50);
            Tuple best = workspace.findBestConnection(dragged, 25f);

            // best.input is the dragged block's own connection and best.output is the open
            // connection it would join.
            Assert.Same(dragged.getPreviousConnection(), best.input);
            Assert.Same(near.getNextConnection(), best.output);
            // At (100,100) the closest connection, near at (10,48), is about 104 units away,
            // outside the radius of 25, so no connection is found.
            dragged.getPreviousConnection().setPosition(100, 100);
            Assert.Null(workspace.findBestConnection(dragged, 25f));
        }
        finally
        {
            clear.Invoke(nextList, null);
        }
    }
}
