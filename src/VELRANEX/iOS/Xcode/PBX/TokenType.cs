/*
 * Enumerates token kinds for Xcode project text, with EOF at zero.
 */
namespace VELRANEX.iOS.Xcode.PBX
{
	enum TokenType
	{
		EOF = 0,
		Invalid,
		String,
		QuotedString,
		Comment,
		Semicolon,
		Comma,
		Eq,
		LParen,
		RParen,
		LBrace,
		RBrace,
	}
}
