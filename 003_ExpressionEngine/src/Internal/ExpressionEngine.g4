grammar ExpressionEngine;

@parser::members
{
	/// <summary>
	/// In this mode a run of unexpected tokens gives one "unexpected input" message instead of
	/// one "extraneous input" message per token. false puts back ANTLR's default strategy.
	/// </summary>
	public void SetSyntaxicAglomerationMode(bool value)
	{
		ErrorHandler = value ? new AglomerationErrorStrategy() : new DefaultErrorStrategy();
	}
}

expression returns [LogicalExpression value]
	: conditional EOF { $value = $conditional.value; }
	| EOF { $value = new DefaultExpression(); }
	;

conditional returns [LogicalExpression value]
	: test=orExpression { $value = $test.value; }
	  ( '?' a=conditional ':' b=conditional { $value = new TernaryExpression($test.value, $a.value, $b.value); } )?
	;

orExpression returns [LogicalExpression value]
	: left=andExpression { $value = $left.value; }
	  ( ('||' | 'or') right=andExpression { $value = new BinaryExpression(BinaryExpressionType.Or, $value, $right.value); } )*
	;

andExpression returns [LogicalExpression value]
	: left=equality { $value = $left.value; }
	  ( ('&&' | 'and') right=equality { $value = new BinaryExpression(BinaryExpressionType.And, $value, $right.value); } )*
	;

equality returns [LogicalExpression value]
	: left=relational { $value = $left.value; }
	  ( '==' right=relational { $value = new BinaryExpression(BinaryExpressionType.Equal, $value, $right.value); }
	  | '!=' right=relational { $value = new BinaryExpression(BinaryExpressionType.NotEqual, $value, $right.value); }
	  )*
	;

relational returns [LogicalExpression value]
	: left=additive { $value = $left.value; }
	  ( '<' right=additive { $value = new BinaryExpression(BinaryExpressionType.Lesser, $value, $right.value); }
	  | '<=' right=additive { $value = new BinaryExpression(BinaryExpressionType.LesserOrEqual, $value, $right.value); }
	  | '>' right=additive { $value = new BinaryExpression(BinaryExpressionType.Greater, $value, $right.value); }
	  | '>=' right=additive { $value = new BinaryExpression(BinaryExpressionType.GreaterOrEqual, $value, $right.value); }
	  )*
	;

additive returns [LogicalExpression value]
	: left=multiplicative { $value = $left.value; }
	  ( '+' right=multiplicative { $value = new BinaryExpression(BinaryExpressionType.Plus, $value, $right.value); }
	  | '-' right=multiplicative { $value = new BinaryExpression(BinaryExpressionType.Minus, $value, $right.value); }
	  )*
	;

multiplicative returns [LogicalExpression value]
	: left=unary { $value = $left.value; }
	  ( '*' right=unary { $value = new BinaryExpression(BinaryExpressionType.Times, $value, $right.value); }
	  | '/' right=unary { $value = new BinaryExpression(BinaryExpressionType.Div, $value, $right.value); }
	  | '%' right=unary { $value = new BinaryExpression(BinaryExpressionType.Modulo, $value, $right.value); }
	  )*
	;

unary returns [LogicalExpression value]
	: ('!' | 'not') operand=unary { $value = new UnaryExpression(UnaryExpressionType.Not, $operand.value); }
	| '-' operand=unary { $value = new UnaryExpression(UnaryExpressionType.Negate, $operand.value); }
	| primary { $value = $primary.value; }
	;

primary returns [LogicalExpression value]
	: atom { $value = $atom.value; } ( '.' IDENTIFIER { $value = new MemberAccess($value, $IDENTIFIER.text); } )*
	;

atom returns [LogicalExpression value]
	: INTEGER { $value = new ValueExpression(int.Parse($INTEGER.text, System.Globalization.CultureInfo.InvariantCulture)); }
	| FLOAT { $value = new ValueExpression(float.Parse($FLOAT.text, System.Globalization.CultureInfo.InvariantCulture)); }
	| TRUE { $value = new ValueExpression(true); }
	| FALSE { $value = new ValueExpression(false); }
	| call { $value = $call.value; }
	| IDENTIFIER { $value = new Identifier($IDENTIFIER.text); }
	| ASSET { $value = new ScriptableObjectReference($ASSET.text.Substring(1, $ASSET.text.Length - 2).Trim()); }
	| '(' conditional ')' { $value = $conditional.value; }
	;

call returns [Function value]
	: IDENTIFIER '(' { $value = new Function($IDENTIFIER.text); }
	  ( first=conditional { $value.Arguments.Add($first.value); } ( ',' next=conditional { $value.Arguments.Add($next.value); } )* )?
	  ')'
	;

TRUE : 'True' | 'true';
FALSE : 'False' | 'false';
FLOAT : [0-9]* '.' [0-9]+ EXPONENT? | [0-9]+ EXPONENT;
INTEGER : [0-9]+;
IDENTIFIER : [a-zA-Z_] [a-zA-Z_0-9]*;
ASSET : '[' ~[\]\r\n]+ ']';
WS : [ \t\r\n]+ -> skip;
fragment EXPONENT : [eE] [+-]? [0-9]+;
