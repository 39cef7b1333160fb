# Stand-in for the T-SQL dialect of Microsoft SQL Server: splits a batch into statements (IF/ELSE,
# BEGIN..END, statements without semicolons) and rewrites the T-SQL the code sends into SQLite SQL
# (TOP, [brackets], N'..', GETDATE, @@identity/SCOPE_IDENTITY, string +, CAST AS NVARCHAR, sys views,
# CREATE TABLE column types and IDENTITY). Used by sqlserver.py.
import re

TOKEN_RE = re.compile(r"""
 (?P<ws>\s+|--[^\n]*|/\*.*?\*/)
|(?P<str>[Nn]?'(?:[^']|'')*')
|(?P<qid>\[(?:[^\]]|\]\])*\]|"(?:[^"]|"")*")
|(?P<var>@@?[A-Za-z_#$@0-9]+)
|(?P<num>0[xX][0-9A-Fa-f]*|(?:\d+\.?\d*|\.\d+)(?:[eE][+-]?\d+)?)
|(?P<word>[A-Za-z_#\u00c0-\uffff][A-Za-z0-9_#$@\u00c0-\uffff]*)
|(?P<op><=|>=|<>|!=|!<|!>|\|\||[-+*/%=<>(),.;~&|^!:])
""", re.S | re.X)


class SqlError(Exception):
    def __init__(self, number, message, cls=16):
        Exception.__init__(self, message)
        self.number, self.cls = number, cls


class Tok:
    __slots__ = ('kind', 'text', 'up')

    def __init__(self, kind, text):
        self.kind, self.text = kind, text
        self.up = text.upper() if kind == 'word' else None

    def __repr__(self):
        return self.text


def tokenize(sql):
    toks, pos = [], 0
    while pos < len(sql):
        m = TOKEN_RE.match(sql, pos)
        if not m:
            raise SqlError(102, "Incorrect syntax near '%s'." % sql[pos:pos + 10])
        pos = m.end()
        if m.lastgroup != 'ws':
            toks.append(Tok(m.lastgroup, m.group()))
    return toks


def is_w(t, *words):
    return t is not None and t.kind == 'word' and t.up in words


def ident(t):
    """Name of an identifier token without brackets/quotes."""
    if t.kind == 'qid':
        return t.text[1:-1].replace(']]', ']').replace('""', '"')
    return t.text


# ---------------------------------------------------------------- statement structure

STARTERS = {'SELECT', 'INSERT', 'UPDATE', 'DELETE', 'CREATE', 'ALTER', 'DROP', 'USE', 'DBCC', 'EXEC',
            'EXECUTE', 'SET', 'DECLARE', 'IF', 'BEGIN', 'COMMIT', 'ROLLBACK', 'BACKUP', 'RESTORE', 'PRINT',
            'RAISERROR', 'TRUNCATE', 'GRANT', 'RETURN', 'SAVE'}


def starts_statement(toks, i, cur):
    """True when toks[i] begins a new statement, cur being the tokens of the statement so far."""
    t = toks[i]
    if t.kind != 'word' or t.up not in STARTERS or not cur:
        return False
    prev = cur[-1]
    first = cur[0].up
    if t.up == 'SELECT':
        if is_w(prev, 'UNION', 'ALL', 'EXCEPT', 'INTERSECT'):
            return False
        if first == 'INSERT' and not any(is_w(c, 'VALUES', 'SELECT') for c in cur):
            return False
        return True
    if t.up in ('UPDATE', 'DELETE', 'INSERT') and is_w(prev, 'ON', 'FOR', 'OF', 'AFTER'):
        return False
    if t.up == 'SET' and first in ('UPDATE', 'ALTER') and not any(is_w(c, 'SET') for c in cur):
        return False
    if t.up == 'ROLLBACK' and is_w(prev, 'WITH'):
        return False
    return True


def parse_batch(toks):
    """Parses a batch into nodes: ('sql', toks) | ('if', cond, then, else) | ('block', nodes)."""
    nodes, i = [], 0
    while i < len(toks):
        node, i = parse_statement(toks, i)
        if node:
            nodes.append(node)
    return nodes


def parse_statement(toks, i):
    t = toks[i]
    if t.kind == 'op' and t.text == ';':
        return None, i + 1
    if is_w(t, 'IF'):
        cond, i = [], i + 1
        depth = 0
        while i < len(toks):
            x = toks[i]
            if x.text == '(':
                depth += 1
            elif x.text == ')':
                depth -= 1
            elif depth == 0 and x.kind == 'word' and x.up in STARTERS and cond:
                break
            cond.append(x)
            i += 1
        then, i = parse_statement(toks, i)
        other = None
        while i < len(toks) and toks[i].text == ';':
            i += 1
        if i < len(toks) and is_w(toks[i], 'ELSE'):
            other, i = parse_statement(toks, i + 1)
        return ('if', cond, then, other), i
    if is_w(t, 'BEGIN') and not (i + 1 < len(toks) and is_w(toks[i + 1], 'TRAN', 'TRANSACTION', 'DISTRIBUTED')):
        body, i = [], i + 1
        while i < len(toks) and not is_w(toks[i], 'END'):
            node, i = parse_statement(toks, i)
            if node:
                body.append(node)
        return ('block', body), i + 1
    if is_w(t, 'CREATE', 'ALTER') and i + 1 < len(toks) and is_w(toks[i + 1], 'PROCEDURE', 'PROC', 'VIEW', 'FUNCTION', 'TRIGGER'):
        return ('sql', toks[i:]), len(toks)  # such a statement runs to the end of its batch
    cur, case = [], 0
    while i < len(toks):
        x = toks[i]
        if x.text == ';':
            i += 1
            break
        if x.kind == 'word':
            if x.up == 'CASE':
                case += 1
            elif x.up == 'END':
                if case == 0:
                    break
                case -= 1
            elif x.up == 'ELSE' and case == 0:
                break
            elif starts_statement(toks, i, cur) and depth_of(cur) == 0:
                break
        cur.append(x)
        i += 1
    return ('sql', cur), i


def depth_of(toks):
    d = 0
    for t in toks:
        if t.text == '(':
            d += 1
        elif t.text == ')':
            d -= 1
    return d


def split_top(toks, sep=','):
    """Splits a token list at separators outside parentheses."""
    parts, cur, d = [], [], 0
    for t in toks:
        if t.text == '(':
            d += 1
        elif t.text == ')':
            d -= 1
        if d == 0 and t.kind == 'op' and t.text == sep:
            parts.append(cur)
            cur = []
        else:
            cur.append(t)
    if cur:
        parts.append(cur)
    return parts


def matching(toks, i):
    """Index of the parenthesis closing the one at toks[i]."""
    d = 0
    for j in range(i, len(toks)):
        if toks[j].text == '(':
            d += 1
        elif toks[j].text == ')':
            d -= 1
            if d == 0:
                return j
    raise SqlError(102, "Incorrect syntax near ')'.")


# ---------------------------------------------------------------- types

CHAR_TYPES = {'NVARCHAR', 'VARCHAR', 'NCHAR', 'CHAR', 'TEXT', 'NTEXT', 'SYSNAME', 'XML'}
# T-SQL type -> (SQLite declared type, result kind). The declared type names select the converters
# in sqlserver.py, so a column reads back as the type it was created with.
TYPES = {
    'INT': 'INT', 'INTEGER': 'INT', 'BIGINT': 'BIGINT', 'SMALLINT': 'SMALLINT', 'TINYINT': 'TINYINT',
    'BIT': 'BIT', 'FLOAT': 'FLOAT', 'REAL': 'REAL', 'DECIMAL': 'DECIMAL', 'NUMERIC': 'DECIMAL',
    'MONEY': 'DECIMAL', 'SMALLMONEY': 'DECIMAL', 'DATETIME': 'DATETIME', 'DATETIME2': 'DATETIME',
    'SMALLDATETIME': 'DATETIME', 'DATE': 'DATETIME', 'TIME': 'TIME', 'UNIQUEIDENTIFIER': 'UNIQUEIDENTIFIER',
    'VARBINARY': 'VARBINARY', 'BINARY': 'VARBINARY', 'IMAGE': 'VARBINARY', 'TIMESTAMP': 'VARBINARY',
    'ROWVERSION': 'VARBINARY',
}
for _c in CHAR_TYPES:
    TYPES[_c] = 'NVARCHAR'


def type_name(toks):
    """Declared SQLite type for a T-SQL type given as tokens (name and optional '(..)')."""
    name = ident(toks[0]).upper() if toks else ''
    if name not in TYPES:
        raise SqlError(2715, "Column, parameter, or variable: Cannot find data type %s." % name)
    return TYPES[name]


CAST_TARGET = {'INT': 'INTEGER', 'BIGINT': 'INTEGER', 'SMALLINT': 'INTEGER', 'TINYINT': 'INTEGER',
               'BIT': 'INTEGER', 'FLOAT': 'REAL', 'REAL': 'REAL', 'DECIMAL': 'REAL', 'NVARCHAR': 'TEXT',
               'DATETIME': 'TEXT', 'TIME': 'TEXT', 'UNIQUEIDENTIFIER': 'TEXT', 'VARBINARY': 'BLOB'}


# ---------------------------------------------------------------- rewriting

DATE_NOW = "strftime('%Y-%m-%d %H:%M:%f','now','localtime')"
DATE_UTC = "strftime('%Y-%m-%d %H:%M:%f','now')"
RENAMES = {'ISNULL': 'ifnull', 'LEN': 'length', 'SUBSTRING': 'substr'}


class Context:
    """What the rewrite needs from the session: @@ variables and the sys views' rows."""
    trancount = 0
    spid = 51

    def sys_view(self, name):
        raise SqlError(208, "Invalid object name 'sys.%s'." % name)


def sql_str(v):
    return "'" + str(v).replace("'", "''") + "'"


def rewrite(toks, ctx, params=None):
    """Rewrites one T-SQL statement (tokens) into SQLite SQL. params collects the @names used."""
    toks = list(toks)
    if params is None:
        params = set()
    # DELETE TOP (n) FROM t [WHERE ..] -> DELETE FROM t WHERE rowid IN (SELECT rowid FROM t [WHERE ..] LIMIT n)
    if len(toks) > 2 and is_w(toks[0], 'DELETE') and is_w(toks[1], 'TOP'):
        j = matching(toks, 2) if toks[2].text == '(' else 2
        n = toks[3:j] if toks[2].text == '(' else [toks[2]]
        k = j + 1
        if is_w(toks[k], 'FROM'):
            k += 1
        table = toks[k:k + 1]
        rest = toks[k + 1:]
        inner = rewrite([Tok('word', 'SELECT'), Tok('word', 'rowid'), Tok('word', 'FROM')] + table + rest, ctx, params)
        return 'DELETE FROM %s WHERE rowid IN (%s LIMIT %s)' % (rewrite(table, ctx, params), inner, rewrite(n, ctx, params))
    toks = alias_columns(unparen_unions(toks))
    out = []
    depth = 0
    limits = {}      # paren depth -> LIMIT text for a SELECT TOP at that depth
    casts = []       # depths of open CAST( parentheses
    i = 0
    while i < len(toks):
        t = toks[i]
        nxt = toks[i + 1] if i + 1 < len(toks) else None
        k, up = t.kind, t.up
        if k == 'op' and t.text == '(':
            depth += 1
            out.append('(')
        elif k == 'op' and t.text == ')':
            if depth in limits:
                out.append('LIMIT ' + limits.pop(depth))
            if casts and casts[-1] == depth:
                casts.pop()
            depth -= 1
            out.append(')')
        elif k == 'word' and up == 'SELECT':
            out.append('SELECT')
            j = i + 1
            while j < len(toks) and is_w(toks[j], 'DISTINCT', 'ALL'):
                out.append(toks[j].up)
                j += 1
            if j < len(toks) and is_w(toks[j], 'TOP'):
                if toks[j + 1].text == '(':
                    e = matching(toks, j + 1)
                    limits[depth] = rewrite(toks[j + 2:e], ctx, params)
                    j = e + 1
                else:
                    limits[depth] = rewrite(toks[j + 1:j + 2], ctx, params)
                    j += 2
            i = j
            continue
        elif k == 'word' and up == 'CAST' and nxt is not None and nxt.text == '(':
            casts.append(depth + 1)
            out.append('CAST')
        elif k == 'word' and up == 'AS' and casts and casts[-1] == depth:
            e = i + 1
            while e < len(toks) and toks[e].text != ')':
                if toks[e].text == '(':
                    e = matching(toks, e)
                e += 1
            out.append('AS ' + CAST_TARGET[type_name(toks[i + 1:e])])
            i = e
            continue
        elif k == 'word' and up == 'SYS' and nxt is not None and nxt.text == '.':
            view = ident(toks[i + 2]).lower()
            alias = toks[i + 3] if i + 3 < len(toks) else None
            sub = '(' + ctx.sys_view(view) + ')'
            if not (alias is not None and (is_w(alias, 'AS') or (alias.kind in ('word', 'qid') and alias.up not in KEYWORDS))):
                sub += ' AS ' + view
            out.append(sub)
            i += 3
            continue
        elif k in ('word', 'qid') and nxt is not None and nxt.text == '.' and i + 2 < len(toks) \
                and ident(toks[i + 2]).upper() == 'DBO' and i + 3 < len(toks) and toks[i + 3].text == '.':
            i += 4  # database.dbo.name -> name
            continue
        elif k in ('word', 'qid') and ident(t).upper() == 'DBO' and nxt is not None and nxt.text == '.':
            i += 2  # dbo.name -> name
            continue
        elif k == 'qid' or (k == 'word' and t.text[0] == '#'):
            out.append('"' + ident(t).replace('"', '""') + '"')
        elif k == 'str':
            out.append(t.text[1:] if t.text[0] in 'Nn' else t.text)
        elif k == 'num' and t.text[:2].lower() == '0x':
            out.append("X'" + t.text[2:] + "'")
        elif k == 'var':
            name = t.text.upper()
            if name == '@@IDENTITY':
                out.append('last_insert_rowid()')
            elif name == '@@TRANCOUNT':
                out.append(str(ctx.trancount))
            elif name == '@@ROWCOUNT':
                out.append('changes()')
            elif name == '@@SPID':
                out.append(str(ctx.spid))
            elif name == '@@ERROR':
                out.append('0')
            elif name == '@@VERSION':
                out.append(sql_str('Microsoft SQL Server stand-in (SQLite)'))
            elif name.startswith('@@'):
                raise SqlError(137, 'Must declare the scalar variable "%s".' % t.text)
            else:
                pname = 'p_' + t.text[1:].lower()
                params.add(pname)
                out.append(':' + pname)
        elif k == 'word' and up in ('SCOPE_IDENTITY', 'GETDATE', 'SYSDATETIME', 'GETUTCDATE', 'SYSUTCDATETIME', 'CURRENT_TIMESTAMP'):
            out.append('last_insert_rowid()' if up == 'SCOPE_IDENTITY' else DATE_UTC if 'UTC' in up else DATE_NOW)
            if nxt is not None and nxt.text == '(':
                i = matching(toks, i + 1)
        elif k == 'word' and up in RENAMES and nxt is not None and nxt.text == '(':
            out.append(RENAMES[up])
        elif k == 'word' and up == 'WITH' and nxt is not None and nxt.text == '(' and i + 2 < len(toks) \
                and is_w(toks[i + 2], 'NOLOCK', 'ROWLOCK', 'UPDLOCK', 'HOLDLOCK', 'READPAST', 'TABLOCK', 'TABLOCKX'):
            i = matching(toks, i + 1)  # table hints
        elif k == 'op' and t.text == '%' and out and out[-1] != ')' and nxt is not None and nxt.kind in ('word', 'num', 'var', 'qid'):
            # T-SQL % also takes decimals (SampleIndex % 0.1); SQLite's % truncates to integers
            left = [out.pop()]
            if len(out) > 1 and out[-1] == '.':
                left = [out.pop(-2), out.pop()] + left
            j = i + 1
            while j + 2 < len(toks) and toks[j + 1].text == '.':
                j += 2
            out.append('tsql_mod(%s, %s)' % (''.join(left), rewrite(toks[i + 1:j + 1], ctx, params)))
            i = j
        elif k == 'op' and t.text == '+' and (is_text(toks, i - 1, -1) or is_text(toks, i + 1, 1)):
            out.append('||')
        else:
            out.append(t.text)
        i += 1
    if 0 in limits:
        out.append('LIMIT ' + limits.pop(0))
    return ' '.join(out)


SETOPS = ('UNION', 'EXCEPT', 'INTERSECT')


def unparen_unions(toks):
    """Drops the parentheses around SELECTs that are arms of a UNION (SQLite has no such form)."""
    drop = set()
    for i, t in enumerate(toks):
        if t.text == '(' and i + 1 < len(toks) and is_w(toks[i + 1], 'SELECT'):
            e = matching(toks, i)
            before = toks[i - 1] if i else None
            after = toks[e + 1] if e + 1 < len(toks) else None
            if is_w(after, *SETOPS) or is_w(before, *SETOPS) or is_w(before, 'ALL'):
                drop.update((i, e))
    return [t for i, t in enumerate(toks) if i not in drop] if drop else toks


def alias_columns(toks):
    """Gives select-list items t.col an explicit alias col: SQL Server sorts ORDER BY col by that
    output column, SQLite only by an explicit alias (else 'ambiguous column name')."""
    out, i = [], 0
    ends = ('FROM', 'INTO', 'WHERE', 'UNION', 'ORDER', 'GROUP', 'EXCEPT', 'INTERSECT', 'HAVING')
    while i < len(toks):
        t = toks[i]
        out.append(t)
        i += 1
        if not is_w(t, 'SELECT'):
            continue
        while i < len(toks) and is_w(toks[i], 'DISTINCT', 'ALL', 'TOP'):
            j = i + 1
            if is_w(toks[i], 'TOP'):
                j = matching(toks, i + 1) + 1 if toks[i + 1].text == '(' else i + 2
            out += toks[i:j]
            i = j
        item, d = [], 0
        while i < len(toks):
            x = toks[i]
            if d == 0 and (x.text in (',', ')', ';') or is_w(x, *ends)):
                if len(item) == 3 and item[1].text == '.' and item[2].kind in ('word', 'qid') and item[0].kind in ('word', 'qid') \
                        and not is_w(item[0], 'DISTINCT', 'ALL', 'TOP'):
                    out += [Tok('word', 'AS'), Tok('qid', '[' + ident(item[2]) + ']')]
                if x.text != ',':
                    break
                item = []
                out.append(x)
                i += 1
                continue
            d += x.text == '('
            d -= x.text == ')'
            item.append(x)
            out.append(x)
            i += 1
    return out


KEYWORDS = {'WHERE', 'JOIN', 'INNER', 'LEFT', 'RIGHT', 'OUTER', 'CROSS', 'ON', 'GROUP', 'ORDER', 'UNION',
            'HAVING', 'FULL', 'AS', 'SELECT', 'FROM', 'SET', 'VALUES', 'EXCEPT', 'INTERSECT'}


def is_text(toks, i, step):
    """True when the operand of a '+' next to toks[i] is a string (a literal or CAST(.. AS char type))."""
    if i < 0 or i >= len(toks):
        return False
    t = toks[i]
    if t.kind == 'str':
        return True
    if step > 0 and is_w(t, 'CAST') and i + 1 < len(toks) and toks[i + 1].text == '(':
        e = matching(toks, i + 1)
        return cast_type(toks[i + 2:e]) == 'NVARCHAR'
    if step < 0 and t.text == ')':
        d, j = 0, i
        while j >= 0:
            if toks[j].text == ')':
                d += 1
            elif toks[j].text == '(':
                d -= 1
                if d == 0:
                    break
            j -= 1
        return j > 0 and is_w(toks[j - 1], 'CAST') and cast_type(toks[j + 1:i]) == 'NVARCHAR'
    return False


def cast_type(inner):
    """Declared type of CAST(<inner>) given the tokens inside the parentheses."""
    d = 0
    for j, t in enumerate(inner):
        if t.text == '(':
            d += 1
        elif t.text == ')':
            d -= 1
        elif d == 0 and is_w(t, 'AS'):
            return type_name(inner[j + 1:])
    return None


def column_hints(toks):
    """Result kinds the select list states with CAST (directly or in a CASE), by column index
    (negative: counted from the last column)."""
    hints = {}
    i = 0
    while i < len(toks) and not is_w(toks[i], 'SELECT'):
        i += 1
    if i == len(toks) or depth_of(toks[:i]) != 0:
        return hints
    i += 1
    while i < len(toks) and is_w(toks[i], 'DISTINCT', 'ALL'):
        i += 1
    if i < len(toks) and is_w(toks[i], 'TOP'):
        i = matching(toks, i + 1) + 1 if toks[i + 1].text == '(' else i + 2
    end, d = i, 0
    while end < len(toks):
        t = toks[end]
        d += t.text == '('
        d -= t.text == ')'
        if d == 0 and is_w(t, 'FROM', 'INTO', 'WHERE', 'UNION', 'ORDER', 'GROUP', 'EXCEPT'):
            break
        end += 1
    items = split_top(toks[i:end])
    star = max([n for n, item in enumerate(items) if item[-1].text == '*'] + [-1])
    for n, item in enumerate(items):
        n = n if star < 0 else n - len(items) if n > star else None  # after a '*', counted from the end
        if n is not None and is_w(item[0], 'CAST', 'CASE'):
            for j, t in enumerate(item):
                if is_w(t, 'CAST') and j + 1 < len(item) and item[j + 1].text == '(':
                    hints[n] = cast_type(item[j + 2:matching(item, j + 1)])
                    break
    return hints


def create_table(toks, ctx):
    """CREATE TABLE name (cols, constraints) in T-SQL -> SQLite (types, IDENTITY, collation)."""
    k = 2
    name_end = k
    while toks[name_end].text != '(':
        name_end += 1
    name = rewrite(toks[k:name_end], ctx)
    close = matching(toks, name_end)
    defs = split_top(toks[name_end + 1:close])
    pk_cols = None
    for d in defs:
        if is_w(d[0], 'CONSTRAINT'):
            d = d[2:]
        if is_w(d[0], 'PRIMARY'):
            lst = next(j for j, t in enumerate(d) if t.text == '(')
            pk_cols = [ident(t).upper() for t in d[lst + 1:matching(d, lst)] if t.kind in ('word', 'qid') and t.up not in ('ASC', 'DESC')]
    cols, drop_pk = [], False
    for d in defs:
        if is_w(d[0], 'CONSTRAINT', 'PRIMARY', 'FOREIGN', 'UNIQUE', 'CHECK'):
            cols.append(d)
            continue
        col = ident(d[0])
        e = 2 if len(d) < 3 or d[2].text != '(' else matching(d, 2) + 1
        decl = type_name(d[1:e])
        rest = d[e:]
        identity = any(is_w(t, 'IDENTITY') for t in rest)
        inline_pk = any(is_w(t, 'PRIMARY') for t in rest)
        text = []
        j = 0
        while j < len(rest):
            t = rest[j]
            if is_w(t, 'IDENTITY'):
                if j + 1 < len(rest) and rest[j + 1].text == '(':
                    j = matching(rest, j + 1)
            elif is_w(t, 'CLUSTERED', 'NONCLUSTERED'):
                pass
            else:
                text.append(t)
            j += 1
        rest_sql = rewrite(text, ctx) if text else ''
        if identity and (inline_pk or pk_cols == [col.upper()]):
            # the identity column is SQLite's rowid: numbers grow as in SQL Server and last_insert_rowid() is @@identity
            rest_sql = re.sub(r'\b(NOT NULL|NULL|PRIMARY KEY)\b', '', rest_sql, flags=re.I)
            drop_pk = not inline_pk
            cols.append('"%s" INTEGER PRIMARY KEY AUTOINCREMENT %s' % (col, rest_sql))
        else:
            coll = ' COLLATE NOCASE' if decl in ('NVARCHAR', 'UNIQUEIDENTIFIER') else ''
            size = ''.join(t.text for t in d[2:e]) if all(t.kind != 'word' for t in d[2:e]) else ''   # (50), (18,3): what FMTONLY reports; not (max)
            cols.append('"%s" %s%s%s %s' % (col, decl, size, coll, rest_sql))
    body = []
    for c in cols:
        if isinstance(c, list):
            d = c[2:] if is_w(c[0], 'CONSTRAINT') else c
            if drop_pk and is_w(d[0], 'PRIMARY'):
                continue
            body.append(rewrite([t for t in c if not is_w(t, 'CLUSTERED', 'NONCLUSTERED')], ctx))
        else:
            body.append(c)
    return 'CREATE %sTABLE %s (%s)' % ('TEMP ' if toks[k].text[0] == '#' else '', name, ', '.join(body))
