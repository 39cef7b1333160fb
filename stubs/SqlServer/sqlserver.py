#!/usr/bin/env python3
# Stand-in for Microsoft SQL Server (the MLGDB server the service reaches through System.Data.SqlClient).
# It listens on 127.0.0.1, speaks the TDS 7.4 protocol of the managed SqlClient (PRELOGIN without
# encryption, LOGIN7, SQL batches, RPC calls such as sp_executesql and stored procedures, transaction
# manager requests, ERROR tokens) and runs the statements on SQLite, one database file per database
# (<data>/<name>.mdf) after tsql.py has rewritten them. BACKUP/RESTORE use .bak files holding a copy of
# the database. SqlBulkCopy gets what it asks for: the table's columns under SET FMTONLY ON,
# sp_tablecollations_100, INSERT BULK and the rows of the BULK LOAD message. Logins are not checked
# (SQL Server's security is not stood in for).
# Usage: python3 sqlserver.py [--port N (default 1433, 0 = any free port)] [--data DIR (default <temp>/sqlserver-standin)];
# it prints "READY <port>" once it listens.
import argparse, datetime, decimal, json, os, re, socket, sqlite3, struct, sys, tempfile, threading, traceback, uuid

sys.dont_write_bytecode = True   # no __pycache__ beside the scripts
sys.path.insert(0, os.path.dirname(os.path.abspath(__file__)))
from tsql import SqlError, tokenize, parse_batch, rewrite, column_hints, create_table, ident, is_w, matching, split_top, Context, sql_str

# ---------------------------------------------------------------- result kinds

class I1(int): pass
class I2(int): pass
class I4(int): pass
class I8(int): pass
class Bit(int): pass
class F4(float): pass
class F8(float): pass


def _num(b):
    s = b.decode()
    try:
        return int(s)
    except ValueError:
        return int(float(s))


def _datetime(b):
    s = b.decode().replace('T', ' ')
    try:
        return datetime.datetime.fromisoformat(s)
    except ValueError:
        return s


sqlite3.register_converter('INT', lambda b: I4(_num(b)))
sqlite3.register_converter('INTEGER', lambda b: I4(_num(b)))
sqlite3.register_converter('BIGINT', lambda b: I8(_num(b)))
sqlite3.register_converter('SMALLINT', lambda b: I2(_num(b)))
sqlite3.register_converter('TINYINT', lambda b: I1(_num(b)))
sqlite3.register_converter('BIT', lambda b: Bit(b.decode().lower() not in ('0', 'false', '0.0')))
sqlite3.register_converter('FLOAT', lambda b: F8(float(b)))
sqlite3.register_converter('REAL', lambda b: F4(float(b)))
sqlite3.register_converter('DECIMAL', lambda b: decimal.Decimal(b.decode()))
sqlite3.register_converter('DATETIME', _datetime)
sqlite3.register_converter('TIME', lambda b: datetime.time.fromisoformat(b.decode()))
sqlite3.register_converter('UNIQUEIDENTIFIER', lambda b: uuid.UUID(b.decode()))
sqlite3.register_converter('NVARCHAR', lambda b: b.decode())
sqlite3.register_converter('VARBINARY', bytes)

KIND_OF_TYPE = {'INT': I4, 'BIGINT': I8, 'SMALLINT': I2, 'TINYINT': I1, 'BIT': Bit, 'FLOAT': F8, 'REAL': F4,
                'DECIMAL': decimal.Decimal, 'DATETIME': datetime.datetime, 'NVARCHAR': str, 'VARBINARY': bytes,
                'UNIQUEIDENTIFIER': uuid.UUID, 'TIME': datetime.time}

# ---------------------------------------------------------------- TDS encoding

COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])   # Latin1_General_CI_AS
EPOCH = datetime.datetime(1900, 1, 1)


def us_varchar(s):
    b = s.encode('utf-16-le')
    return struct.pack('<H', len(b) // 2) + b


def b_varchar(s):
    s = s[:255]
    b = s.encode('utf-16-le')
    return struct.pack('<B', len(b) // 2) + b


def token(tok, body):
    return bytes([tok]) + struct.pack('<H', len(body)) + body


def env_change(kind, new, old):
    def val(v):
        if isinstance(v, bytes):
            return bytes([len(v)]) + v
        return b_varchar(v)
    return token(0xE3, bytes([kind]) + val(new) + val(old))


def done(tok, status, curcmd=0, count=0):
    return bytes([tok]) + struct.pack('<HHQ', status, curcmd, count)


def error_token(number, message, cls=16, state=1, info=False):
    body = struct.pack('<iBB', number, state, cls) + us_varchar(message) + b_varchar('SQLSTANDIN') + b_varchar('') + struct.pack('<i', 1)
    return token(0xAB if info else 0xAA, body)


def column_kind(values, hint):
    if hint:
        return KIND_OF_TYPE[hint]
    for v in values:
        if v is None:
            continue
        t = type(v)
        if t is int:
            return I4 if -2 ** 31 <= v < 2 ** 31 else I8
        if t is float:
            return F8
        return t
    return str


def type_info(kind, values):
    if kind in (I1, I2, I4, I8):
        return bytes([0x26, {I1: 1, I2: 2, I4: 4, I8: 8}[kind]])
    if kind is Bit:
        return bytes([0x68, 1])
    if kind in (F4, F8):
        return bytes([0x6D, 4 if kind is F4 else 8])
    if kind is decimal.Decimal:
        scale = max([-v.as_tuple().exponent for v in values if isinstance(v, decimal.Decimal) and v.is_finite()] + [0])
        return bytes([0x6A, 17, 38, min(scale, 18)])
    if kind is datetime.datetime:
        return bytes([0x6F, 8])
    if kind is datetime.time:
        return bytes([0x29, 7])
    if kind is uuid.UUID:
        return bytes([0x24, 16])
    if kind is bytes:
        big = any(v is not None and len(v) > 8000 for v in values)
        return bytes([0xA5]) + struct.pack('<H', 0xFFFF if big else 8000)
    big = any(v is not None and len(str(v)) > 4000 for v in values)
    return bytes([0xE7]) + struct.pack('<H', 0xFFFF if big else 8000) + COLLATION


def plp(b):
    if b is None:
        return b'\xff' * 8
    return struct.pack('<Q', len(b)) + (struct.pack('<I', len(b)) + b if b else b'') + b'\0\0\0\0'


def encode_value(kind, ti, v):
    """Encodes one value of a column whose TYPE_INFO is ti."""
    if kind in (I1, I2, I4, I8, Bit):
        if v is None:
            return b'\0'
        n = ti[1]
        if kind is Bit:
            v = 1 if v else 0
        elif isinstance(v, str):
            v = int(float(v))
        return bytes([n]) + int(v).to_bytes(n, 'little', signed=kind is not I1)
    if kind in (F4, F8):
        if v is None:
            return b'\0'
        return bytes([ti[1]]) + struct.pack('<f' if kind is F4 else '<d', float(v))
    if kind is decimal.Decimal:
        if v is None:
            return b'\0'
        scale = ti[3]
        n = int((decimal.Decimal(str(v)) * (decimal.Decimal(10) ** scale)).to_integral_value(rounding=decimal.ROUND_HALF_UP))
        return bytes([17, 0 if n < 0 else 1]) + abs(n).to_bytes(16, 'little')
    if kind is datetime.datetime:
        if not isinstance(v, datetime.datetime):
            if isinstance(v, str):
                v = datetime.datetime.fromisoformat(v.replace('T', ' '))
            else:
                return b'\0'
        delta = v - EPOCH
        ticks = round((delta.seconds * 1000 + delta.microseconds / 1000) * 0.3)
        days = delta.days
        if ticks >= 25920000:
            days, ticks = days + 1, ticks - 25920000
        return b'\x08' + struct.pack('<iI', days, ticks)
    if kind is datetime.time:
        if v is None:
            return b'\0'
        units = ((v.hour * 60 + v.minute) * 60 + v.second) * 10 ** 7 + v.microsecond * 10
        return b'\x05' + units.to_bytes(5, 'little')
    if kind is uuid.UUID:
        if v is None:
            return b'\0'
        return b'\x10' + (v if isinstance(v, uuid.UUID) else uuid.UUID(str(v))).bytes_le
    if kind is bytes:
        b = None if v is None else (v if isinstance(v, bytes) else str(v).encode())
    else:
        b = None if v is None else str(v).encode('utf-16-le')
    if ti[-2:] == b'\xff\xff' or (kind is str and ti[1:3] == b'\xff\xff'):
        return plp(b)
    if b is None:
        return b'\xff\xff'
    return struct.pack('<H', len(b)) + b


def table_columns(conn, table):
    """(name, TYPE_INFO, flags) of each column of a table, as SQL Server describes them under FMTONLY;
    the sizes come from the declared types (tsql.create_table keeps them)."""
    cols = []
    for _, name, decl, notnull, _, pk in conn.execute('PRAGMA table_info("%s")' % table.replace('"', '""')):
        base, size, scale = re.match(r'(\w*)(?:\((\d+)(?:,(\d+))?\))?', decl).groups()
        identity = base.upper() == 'INTEGER' and pk   # create_table declares only IDENTITY columns INTEGER
        kind = KIND_OF_TYPE.get('INT' if identity else base.upper(), str)
        if kind is decimal.Decimal:
            ti = bytes([0x6A, 17, int(size or 18), int(scale or 0)])
        elif kind in (str, bytes):
            ti = type_info(kind, [])[:1] + struct.pack('<H', int(size) * (2 if kind is str else 1) if size else 0xFFFF) + (COLLATION if kind is str else b'')
        else:
            ti = type_info(kind, [])
        cols.append((name, ti, (0 if notnull or identity else 0x01) | (0x10 if identity else 0)))
    if not cols:
        raise SqlError(208, "Invalid object name '%s'." % table)
    return cols


def result_set(names, rows, hints):
    cols = list(zip(*rows)) if rows else [[] for _ in names]
    kinds, infos = [], []
    meta = struct.pack('<H', len(names))
    for n, name in enumerate(names):
        kind = column_kind(cols[n], hints.get(n, hints.get(n - len(names))))
        ti = type_info(kind, cols[n])
        kinds.append(kind)
        infos.append(ti)
        meta += struct.pack('<IH', 0, 0x0001) + ti + b_varchar(name)
    out = [b'\x81' + meta]
    for row in rows:
        out.append(b'\xd1' + b''.join(encode_value(kinds[n], infos[n], v) for n, v in enumerate(row)))
    return b''.join(out)

# ---------------------------------------------------------------- TDS decoding (RPC parameters)

class Reader:
    def __init__(self, data, pos=0):
        self.d, self.p = data, pos

    def take(self, n):
        b = self.d[self.p:self.p + n]
        if len(b) < n:
            raise SqlError(4002, 'The incoming tabular data stream (TDS) protocol stream is incorrect.')
        self.p += n
        return b

    def u8(self): return self.take(1)[0]
    def u16(self): return struct.unpack('<H', self.take(2))[0]
    def u32(self): return struct.unpack('<I', self.take(4))[0]
    def b_varchar(self): return self.take(self.u8() * 2).decode('utf-16-le')

    def plp(self):
        total = struct.unpack('<Q', self.take(8))[0]
        if total == 0xFFFFFFFFFFFFFFFF:
            return None
        parts = []
        while True:
            n = self.u32()
            if n == 0:
                return b''.join(parts)
            parts.append(self.take(n))


def sql_datetime(days, seconds, micro=0):
    return (EPOCH + datetime.timedelta(days=days, seconds=seconds, microseconds=micro)).strftime('%Y-%m-%d %H:%M:%S.%f')[:-3]


FIXED = {0x30: 1, 0x32: 1, 0x34: 2, 0x38: 4, 0x3A: 4, 0x3B: 4, 0x3C: 8, 0x3D: 8, 0x3E: 8, 0x7A: 4, 0x7F: 8, 0x1F: 0}
FIXED_AS = {0x30: 0x26, 0x32: 0x68, 0x34: 0x26, 0x38: 0x26, 0x7F: 0x26, 0x3B: 0x6D, 0x3E: 0x6D,
            0x3A: 0x6F, 0x3D: 0x6F, 0x3C: 0x6E, 0x7A: 0x6E, 0x1F: 0x1F}


def read_type(r):
    """Reads a TYPE_INFO (of an RPC parameter or a BULK LOAD column); returns (type, max length, scale)."""
    t = r.u8()
    if t in FIXED:
        return t, FIXED[t], 0
    if t in (0x24, 0x26, 0x68, 0x6D, 0x6E, 0x6F, 0x6A, 0x6C, 0x37, 0x3F):
        n, scale = r.u8(), 0
        if t in (0x6A, 0x6C, 0x37, 0x3F):
            r.u8()
            scale = r.u8()
        return t, n, scale
    if t in (0x28, 0x29, 0x2A, 0x2B):
        return t, 0, 0 if t == 0x28 else r.u8()
    if t in (0xA5, 0xA7, 0xAD, 0xAF, 0xE7, 0xEF):
        maxlen = r.u16()
        if t in (0xA7, 0xAF, 0xE7, 0xEF):
            r.take(5)
        return t, maxlen, 0
    if t in (0x23, 0x63, 0x22):
        r.u32()
        if t != 0x22:
            r.take(5)
        return t, 0, 0
    raise SqlError(8016, 'The incoming TDS RPC protocol stream: data type 0x%02X is not supported.' % t)


def read_data(r, t, maxlen, scale):
    """Reads one value of type t; returns the value to bind in SQLite."""
    if t in FIXED:
        return decode(FIXED_AS[t], r.take(maxlen), 0) if maxlen else None
    if t in (0x24, 0x26, 0x68, 0x6D, 0x6E, 0x6F, 0x6A, 0x6C, 0x37, 0x3F, 0x28, 0x29, 0x2A, 0x2B):
        n = r.u8()
        return decode(t, r.take(n), scale) if n else None
    if t in (0xA5, 0xA7, 0xAD, 0xAF, 0xE7, 0xEF):
        if maxlen == 0xFFFF:
            b = r.plp()
        else:
            n = r.u16()
            b = None if n == 0xFFFF else r.take(n)
        if b is None:
            return None
        if t in (0xE7, 0xEF):
            return b.decode('utf-16-le')
        return b.decode('cp1252') if t in (0xA7, 0xAF) else b
    n = r.u32()
    if n == 0xFFFFFFFF:
        return None
    b = r.take(n)
    return b if t == 0x22 else b.decode('utf-16-le' if t == 0x63 else 'cp1252')


def read_value(r):
    """Reads TYPE_INFO and value of one RPC parameter; returns the value to bind in SQLite."""
    return read_data(r, *read_type(r))


def decode(t, b, scale):
    if t == 0x26:
        return int.from_bytes(b, 'little', signed=len(b) > 1)
    if t == 0x68:
        return 1 if b[0] else 0
    if t == 0x6D:
        return struct.unpack('<f' if len(b) == 4 else '<d', b)[0]
    if t == 0x6E:
        if len(b) == 4:
            n = struct.unpack('<i', b)[0]
        else:
            hi, lo = struct.unpack('<iI', b)
            n = (hi << 32) | lo
        return float(decimal.Decimal(n) / 10000)
    if t == 0x6F:
        if len(b) == 4:
            days, mins = struct.unpack('<HH', b)
            return sql_datetime(days, mins * 60)
        days, ticks = struct.unpack('<iI', b)
        ms = round(ticks * 10 / 3)
        return sql_datetime(days, ms // 1000, (ms % 1000) * 1000)
    if t in (0x6A, 0x6C, 0x37, 0x3F):
        n = int.from_bytes(b[1:], 'little') * (1 if b[0] else -1)
        return n if scale == 0 else float(decimal.Decimal(n).scaleb(-scale))
    if t == 0x24:
        return str(uuid.UUID(bytes_le=bytes(b))).upper()
    if t in (0x28, 0x2A, 0x2B):
        tlen = len(b) - 3 - (2 if t == 0x2B else 0)
        date = int.from_bytes(b[tlen:tlen + 3], 'little')
        d = datetime.datetime(1, 1, 1) + datetime.timedelta(days=date)
        if tlen:
            units = int.from_bytes(b[:tlen], 'little')
            d += datetime.timedelta(microseconds=units * 10 ** 6 // 10 ** scale)
        return d.strftime('%Y-%m-%d %H:%M:%S.%f')[:-3]
    if t == 0x29:
        units = int.from_bytes(b, 'little')
        return str(datetime.timedelta(microseconds=units * 10 ** 6 // 10 ** scale))
    raise SqlError(8016, 'Unsupported parameter type 0x%02X.' % t)

# ---------------------------------------------------------------- databases

class Server:
    def __init__(self, data):
        self.data = os.path.abspath(data)
        os.makedirs(self.data, exist_ok=True)
        self.lock = threading.RLock()
        self.sessions = set()
        self.spid = 50
        if not os.path.exists(self.path('master')):
            self.open('master', create=True).close()

    def path(self, name):
        return os.path.join(self.data, name + '.mdf')

    def databases(self):
        names = sorted(f[:-4] for f in os.listdir(self.data) if f.endswith('.mdf') and f != 'master.mdf')
        return [('master', 1)] + [(n, i + 5) for i, n in enumerate(names)]

    def find(self, name):
        for n, i in self.databases():
            if n.lower() == (name or '').lower():
                return n, i
        return None

    def open(self, name, create=False):
        path = self.path(name)
        if not create and not os.path.exists(path):
            raise SqlError(911, "Database '%s' does not exist. Make sure that the name is entered correctly." % name)
        conn = sqlite3.connect(path, timeout=30, isolation_level=None, check_same_thread=False,
                               detect_types=sqlite3.PARSE_DECLTYPES)
        if create:
            conn.execute('PRAGMA journal_mode=WAL')
        conn.execute('PRAGMA foreign_keys=ON')
        conn.create_function('newid', 0, lambda: str(uuid.uuid4()).upper())
        conn.create_function('db_id', 1, lambda n: (self.find(n) or (None, None))[1])
        conn.create_function('db_name', 0, lambda: name)
        conn.create_function('object_id', 1, lambda n: object_id(conn, n))
        conn.create_function('object_id', 2, lambda n, t: object_id(conn, n))
        conn.create_function('ident_current', 1, lambda n: ident_current(conn, n))
        conn.create_function('suser_id', 1, self.login_id)
        conn.create_function('user_id', 1, self.login_id)
        conn.create_function('tsql_mod', 2, tsql_mod)
        conn.create_function('datalength', 1, lambda v: None if v is None else len(v.encode('utf-16-le') if isinstance(v, str) else v))
        return conn


    def login_id(self, name):
        with self.lock:
            master = self.open('master')
            try:
                master.execute('CREATE TABLE IF NOT EXISTS __logins (name TEXT PRIMARY KEY COLLATE NOCASE)')
                if isinstance(name, tuple):   # (name, add): CREATE LOGIN / DROP LOGIN
                    master.execute('INSERT OR IGNORE INTO __logins VALUES (?)' if name[1] else 'DELETE FROM __logins WHERE name = ?', (name[0],))
                    return None
                row = master.execute('SELECT rowid + 256 FROM __logins WHERE name = ?', (name,)).fetchone()
                return row[0] if row else None
            finally:
                master.close()


def tsql_mod(a, b):
    if a is None or b is None:
        return None
    r = decimal.Decimal(str(a)) % decimal.Decimal(str(b))
    return int(r) if isinstance(a, int) and isinstance(b, int) else float(r)


def object_id(conn, name):
    name = re.sub(r'^(\[?\w+\]?\.)?\[?dbo\]?\.', '', name or '').strip('[]')
    row = conn.execute("SELECT rowid FROM sqlite_master WHERE name = ? COLLATE NOCASE", (name,)).fetchone()
    if row is None:
        row = conn.execute("SELECT rowid + 100000 FROM __procedures WHERE name = ? COLLATE NOCASE", (name,)).fetchone() if has_table(conn, '__procedures') else None
    return row[0] if row else None


def ident_current(conn, table):
    table = (table or '').strip('[]')
    row = conn.execute("SELECT seq FROM sqlite_sequence WHERE name = ? COLLATE NOCASE", (table,)).fetchone() if has_table(conn, 'sqlite_sequence') else None
    return row[0] if row else None


def has_table(conn, name):
    return conn.execute("SELECT 1 FROM sqlite_master WHERE name = ? COLLATE NOCASE", (name,)).fetchone() is not None

# ---------------------------------------------------------------- sessions

CURCMD = {'SELECT': 0xC1, 'INSERT': 0xC3, 'DELETE': 0xC4, 'UPDATE': 0xC5}


class Session(Context):
    def __init__(self, server, sock):
        self.server, self.sock = server, sock
        self.packet_size = 4096
        self.packet_id = 1
        self.db = self.login_db = 'master'
        self.conn = None
        self.trancount = 0
        self.tx_id = 0
        self.fmtonly = False     # SET FMTONLY ON: selects return their columns only
        self.bulk_table = None   # the table of the last INSERT BULK, which the BULK LOAD message fills
        with server.lock:
            server.spid += 1
            self.spid = server.spid

    # ---- packets
    def recv_exact(self, n):
        buf = b''
        while len(buf) < n:
            chunk = self.sock.recv(n - len(buf))
            if not chunk:
                raise EOFError
            buf += chunk
        return buf

    def read_message(self):
        data, first = b'', None
        while True:
            hdr = self.recv_exact(8)
            typ, status, length = hdr[0], hdr[1], struct.unpack('>H', hdr[2:4])[0]
            if first is None:
                first = (typ, status)
            data += self.recv_exact(length - 8)
            if status & 0x01:
                return first[0], first[1], data

    def send(self, payload, typ=0x04):
        size = self.packet_size - 8
        chunks = [payload[i:i + size] for i in range(0, len(payload), size)] or [b'']
        out = b''
        for n, c in enumerate(chunks):
            last = n == len(chunks) - 1
            out += struct.pack('>BBHHBB', typ, 1 if last else 0, len(c) + 8, self.spid, self.packet_id, 0) + c
            self.packet_id = (self.packet_id + 1) % 256
        self.sock.sendall(out)

    # ---- protocol
    def run(self):
        try:
            typ, _, data = self.read_message()
            if typ != 0x12:
                return
            self.prelogin()
            typ, _, data = self.read_message()
            if typ != 0x10 or not self.login(data):
                return
            while True:
                typ, status, data = self.read_message()
                out = []
                if status & 0x18:
                    self.reset(keep_tx=bool(status & 0x10))
                    out.append(env_change(18, b'', b''))
                if typ == 0x06:
                    self.send(done(0xFD, 0x20))
                    continue
                try:
                    if typ == 0x01:
                        sql = data[self.headers(data):].decode('utf-16-le')
                        out += self.batch(sql, {}, 0xFD)
                    elif typ == 0x03:
                        out += self.rpc(data)
                    elif typ == 0x0E:
                        out += self.tm(data)
                    elif typ == 0x07:
                        out += self.bulk_load(data)
                    else:
                        raise SqlError(4002, 'Unsupported TDS message type 0x%02X.' % typ)
                except SqlError as e:
                    out += [error_token(e.number, str(e), e.cls), done(0xFD, 0x02)]
                except Exception as e:   # a fault of the stand-in itself: report it and keep the session
                    traceback.print_exc()
                    out += [error_token(50000, 'SQL Server stand-in: %r' % e, 16), done(0xFD, 0x02)]
                self.send(finish(out))
        except (EOFError, ConnectionError, OSError):
            pass
        finally:
            if self.conn is not None:
                if self.conn.in_transaction:
                    self.conn.rollback()
                self.conn.close()
            self.sock.close()
            with self.server.lock:
                self.server.sessions.discard(self)

    def prelogin(self):
        opts = [(0, bytes([15, 0, 0x07, 0xD0, 0, 0])), (1, b'\x02'), (2, b'\x00'), (3, b''), (4, b'\x00')]
        head = len(opts) * 5 + 1
        table, body = b'', b''
        for tok, val in opts:
            table += struct.pack('>BHH', tok, head + len(body), len(val))
            body += val
        self.send(table + b'\xff' + body)

    def login(self, d):
        def field(off):
            ib, cch = struct.unpack('<HH', d[off:off + 4])
            return d[ib:ib + cch * 2].decode('utf-16-le')
        self.packet_size = max(512, min(32767, struct.unpack('<I', d[8:12])[0] or 4096))
        user, database = field(40), field(68)
        out = []
        try:
            self.use(database or 'master')
        except SqlError:
            out.append(error_token(4060, 'Cannot open database "%s" requested by the login. The login failed.' % database, 11))
            out.append(error_token(18456, "Login failed for user '%s'." % user, 14))
            self.send(b''.join(out) + done(0xFD, 0x02))
            return False
        self.login_db = self.db
        out.append(env_change(1, self.db, 'master'))
        out.append(env_change(7, COLLATION, b''))
        out.append(env_change(2, 'us_english', ''))
        out.append(env_change(4, str(self.packet_size), '4096'))
        prog = b_varchar('Microsoft SQL Server')
        out.append(token(0xAD, bytes([1, 0x74, 0, 0, 4]) + prog + bytes([15, 0, 0x07, 0xD0])))
        out.append(done(0xFD, 0))
        self.send(b''.join(out))
        with self.server.lock:
            self.server.sessions.add(self)
        return True

    def headers(self, data):
        """Skips ALL_HEADERS at the start of a request; returns the offset after them."""
        if len(data) >= 4:
            total = struct.unpack('<I', data[:4])[0]
            if 4 <= total <= len(data) and total >= 22:
                return total
        return 0

    def reset(self, keep_tx=False):
        self.fmtonly = False
        if not keep_tx and self.conn is not None and self.conn.in_transaction:
            self.conn.rollback()
            self.trancount = 0
        if self.db != self.login_db:
            self.use(self.login_db)

    def use(self, name):
        found = self.server.find(name)
        if not found:
            raise SqlError(911, "Database '%s' does not exist. Make sure that the name is entered correctly." % name)
        if self.conn is not None:
            if self.conn.in_transaction:
                raise SqlError(226, 'USE statement not allowed within multi-statement transaction.')
            self.conn.close()
        self.conn = self.server.open(found[0])
        self.db = found[0]

    # ---- transactions
    def begin(self):
        out = []
        if self.trancount == 0:
            self.conn.execute('BEGIN')
            self.tx_id += 1
            out.append(env_change(8, struct.pack('<Q', self.tx_id), b''))
        self.trancount += 1
        return out

    def end(self, commit):
        if self.trancount == 0:
            raise SqlError(3902 if commit else 3903, 'The %s TRANSACTION request has no corresponding BEGIN TRANSACTION.' % ('COMMIT' if commit else 'ROLLBACK'))
        self.trancount = self.trancount - 1 if commit else 0
        if self.trancount:
            return []
        if self.conn.in_transaction:
            self.conn.execute('COMMIT' if commit else 'ROLLBACK')
        return [env_change(9 if commit else 10, b'', struct.pack('<Q', self.tx_id))]

    def tm(self, data):
        r = Reader(data, self.headers(data))
        req = r.u16()
        if req == 5:
            r.u8()
            r.b_varchar()
            out = self.begin()
        elif req in (7, 8):
            r.b_varchar()
            flags = r.u8() if r.p < len(r.d) else 0
            out = self.end(req == 7)
            if flags & 1:
                out += self.begin()
        elif req == 9:
            out = []
        else:
            raise SqlError(8509, 'Transaction manager request %d is not supported.' % req)
        return out + [done(0xFD, 0)]

    # ---- RPC
    def rpc(self, data):
        r = Reader(data, self.headers(data))
        n = r.u16()
        if n == 0xFFFF:
            proc = {10: 'sp_executesql', 12: 'sp_prepexec', 13: 'sp_prepare', 15: 'sp_unprepare'}.get(r.u16(), '?')
        else:
            proc = r.take(n * 2).decode('utf-16-le')
        r.u16()
        params = []
        while r.p < len(r.d):
            name = r.b_varchar()
            r.u8()
            params.append((name, read_value(r)))
        if proc.lower() == 'sp_executesql':
            sql = params[0][1] or ''
            values = {('p_' + k[1:].lower()): v for k, v in params[2:]}
            out = self.batch(sql, values, 0xFF)
        else:
            out = self.call(proc, [(k[1:].lower() if k else None, v) for k, v in params], 0xFF)
        return out + [b'\x79' + struct.pack('<i', 0), done(0xFE, 0)]

    # ---- bulk load
    def bulk_load(self, data):
        """The BULK LOAD message after INSERT BULK: COLMETADATA, ROW tokens and DONE; inserts the rows."""
        table, self.bulk_table = self.bulk_table, None
        r = Reader(data)
        if table is None or r.u8() != 0x81:
            raise SqlError(4804, 'While reading current row from host, a premature end-of-message was encountered.')
        types, names = [], []
        for _ in range(r.u16()):
            r.take(6)
            types.append(read_type(r))
            names.append(r.b_varchar())
        rows = []
        while r.u8() == 0xD1:
            rows.append([read_data(r, *t) for t in types])
        sql = 'INSERT INTO "%s" (%s) VALUES (%s)' % (table, ', '.join('"%s"' % n for n in names), ', '.join('?' * len(names)))
        try:
            self.conn.executemany(sql, rows)
        except sqlite3.Error as e:
            raise sql_error(e, sql)
        return [done(0xFD, 0x10, 0, len(rows))]

    # ---- batches
    def batch(self, sql, values, done_tok):
        out = []
        try:
            self.exec_nodes(parse_batch(tokenize(sql)), values, out, done_tok)
        except SqlError as e:
            out += [error_token(e.number, str(e), e.cls), done(done_tok, 0x02)]
        if not out or out[-1][:1] != bytes([done_tok]):
            out.append(done(done_tok, 0))
        return out

    def exec_nodes(self, nodes, values, out, done_tok):
        for node in nodes:
            kind = node[0]
            if kind == 'block':
                self.exec_nodes(node[1], values, out, done_tok)
            elif kind == 'if':
                cond = rewrite(node[1], self, set())
                if self.query('SELECT CASE WHEN %s THEN 1 ELSE 0 END' % cond, values)[1][0][0]:
                    self.exec_nodes([node[2]] if node[2] else [], values, out, done_tok)
                elif node[3]:
                    self.exec_nodes([node[3]], values, out, done_tok)
            else:
                self.statement(node[1], values, out, done_tok)

    def query(self, sql, values):
        if self.conn is None:
            raise SqlError(911, "Database '%s' does not exist." % self.db)
        try:
            cur = self.conn.execute(sql, values)
            return cur, cur.fetchall() if cur.description else []
        except sqlite3.Error as e:
            raise sql_error(e, sql)

    def statement(self, toks, values, out, done_tok):
        if not toks:
            return
        w0 = toks[0].up
        w1 = toks[1].up if len(toks) > 1 else None
        if w0 == 'USE':
            old = self.db
            self.use(ident(toks[1]))
            out += [env_change(1, self.db, old), done(done_tok, 0)]
        elif w0 == 'SET' and not (len(toks) > 1 and toks[1].kind == 'var'):
            if w1 == 'FMTONLY':
                self.fmtonly = is_w(toks[2], 'ON')
            out.append(done(done_tok, 0))
        elif w0 == 'SELECT' and self.fmtonly:   # SqlBulkCopy's "SET FMTONLY ON select * from <table>"
            cols = table_columns(self.conn, ident(toks[-1]))
            meta = b''.join(struct.pack('<IH', 0, flags) + ti + b_varchar(name) for name, ti, flags in cols)
            out += [b'\x81' + struct.pack('<H', len(cols)) + meta, done(done_tok, 0x10, 0xC1, 0)]
        elif w0 == 'INSERT' and w1 == 'BULK':   # SqlBulkCopy: the rows follow in a BULK LOAD message
            self.bulk_table = ident(toks[[t.text for t in toks].index('(') - 1])
            out.append(done(done_tok, 0))
        elif w0 == 'BEGIN' and w1 in ('TRAN', 'TRANSACTION', 'DISTRIBUTED'):
            out += self.begin() + [done(done_tok, 0)]
        elif w0 in ('COMMIT', 'ROLLBACK'):
            out += self.end(w0 == 'COMMIT') + [done(done_tok, 0)]
        elif w0 in ('CREATE', 'DROP') and w1 == 'LOGIN':
            name = ident(toks[2])
            exists = self.server.login_id(name) is not None
            if exists == (w0 == 'CREATE'):
                raise SqlError(15025, "The server principal '%s' already exists." % name) if exists else \
                    SqlError(15151, "Cannot drop the login '%s', because it does not exist or you do not have permission." % name)
            self.server.login_id((name, w0 == 'CREATE'))   # passwords are not kept: logins are not checked
            out.append(done(done_tok, 0))
        elif w0 == 'SAVE' or w0 == 'GRANT' or w0 == 'DENY' or (w0 in ('CREATE', 'ALTER', 'DROP') and w1 in ('LOGIN', 'USER', 'ROLE', 'SCHEMA')) \
                or (w0 == 'ALTER' and w1 in ('DATABASE', 'ROLE', 'LOGIN', 'AUTHORIZATION')):
            out.append(done(done_tok, 0))  # logins, users, roles and database options are not stood in for
        elif w0 == 'EXEC' or w0 == 'EXECUTE':
            self.exec_statement(toks[1:], values, out, done_tok)
        elif w0 == 'PRINT':
            msg = self.query('SELECT ' + rewrite(toks[1:], self, set()), values)[1][0][0]
            out += [error_token(0, str(msg), 0, info=True), done(done_tok, 0)]
        elif w0 == 'RAISERROR':
            args = split_top(toks[2:matching(toks, 1)])
            msg = self.query('SELECT ' + rewrite(args[0], self, set()), values)[1][0][0]
            sev = int(args[1][0].text) if len(args) > 1 else 16
            if sev > 10:
                raise SqlError(50000, str(msg), sev)
            out += [error_token(50000, str(msg), sev, info=True), done(done_tok, 0)]
        elif w0 == 'CREATE' and w1 == 'DATABASE':
            self.create_database(ident(toks[2]))
            out.append(done(done_tok, 0))
        elif w0 == 'DROP' and w1 == 'DATABASE':
            self.drop_database(ident(toks[2]))
            out.append(done(done_tok, 0))
        elif w0 in ('CREATE', 'ALTER') and w1 in ('PROCEDURE', 'PROC'):
            self.create_procedure(toks, w0 == 'ALTER')
            out.append(done(done_tok, 0))
        elif w0 == 'DROP' and w1 in ('PROCEDURE', 'PROC'):
            self.query('DELETE FROM __procedures WHERE name = ? COLLATE NOCASE', (ident(toks[-1]),))
            out.append(done(done_tok, 0))
        elif w0 == 'CREATE' and w1 == 'TABLE':
            self.run_sql(create_table(toks, self), {}, out, done_tok, set(), {})
        elif w0 == 'BACKUP' and w1 == 'DATABASE':
            self.backup(self.name_of(toks[2], values), self.disk(toks, values))
            out += [error_token(3014, 'BACKUP DATABASE successfully processed.', 0, info=True), done(done_tok, 0)]
        elif w0 == 'RESTORE':
            self.restore(toks, values, out, done_tok)
        elif w0 == 'DBCC':
            if self.trancount == 0:
                self.query('PRAGMA wal_checkpoint(TRUNCATE)', {})
                self.query('VACUUM', {})
            out.append(done(done_tok, 0))
        elif w0 == 'TRUNCATE':
            self.run_sql('DELETE FROM ' + rewrite(toks[2:], self, set()), {}, out, done_tok, set(), {})
        else:
            used = set()
            sql = rewrite(toks, self, used)
            hints = column_hints(toks)
            self.run_sql(sql, values, out, done_tok, used, hints, w0)

    def run_sql(self, sql, values, out, done_tok, used, hints, verb=None):
        missing = [p for p in used if p not in values]
        if missing:
            raise SqlError(137, 'Must declare the scalar variable "@%s".' % missing[0][2:])
        cur, rows = self.query(sql, {k: values[k] for k in used})
        if cur.description:
            names = [d[0] for d in cur.description]
            out += [result_set(names, rows, hints), done(done_tok, 0x10, 0xC1, len(rows))]
        elif verb in CURCMD:
            out.append(done(done_tok, 0x10, CURCMD[verb], max(cur.rowcount, 0)))
        else:
            out.append(done(done_tok, 0))

    # ---- procedures
    def create_procedure(self, toks, alter):
        name = ident([t for t in toks[2:4] if t.kind in ('word', 'qid') and ident(t).upper() != 'DBO'][0])
        i = 2
        while not is_w(toks[i], 'AS'):
            i += 1
        head = [t for t in toks[3:i] if t.text not in ('(', ')')]
        params = []
        for p in split_top(head):
            if p and p[0].kind == 'var':
                default = None
                if any(t.text == '=' for t in p):
                    default = self.query('SELECT ' + rewrite(p[[t.text for t in p].index('=') + 1:], self, set()), {})[1][0][0]
                params.append((p[0].text[1:].lower(), default))
        body = ' '.join(t.text for t in toks[i + 1:])
        self.query('CREATE TABLE IF NOT EXISTS __procedures (name TEXT PRIMARY KEY COLLATE NOCASE, params TEXT, body TEXT)', {})
        if alter:
            self.query('DELETE FROM __procedures WHERE name = ?', (name,))
        elif object_id(self.conn, name) is not None:
            raise SqlError(2714, "There is already an object named '%s' in the database." % name)
        self.query('INSERT INTO __procedures VALUES (?, ?, ?)', (name, json.dumps(params, default=str), body))

    def call(self, name, args, done_tok):
        name = re.sub(r'^(\w+\.)?(dbo\.)?', '', name.strip('[]'), flags=re.I)
        row = self.query('SELECT params, body FROM __procedures WHERE name = ? COLLATE NOCASE', (name,))[1] \
            if has_table(self.conn, '__procedures') else None
        if not row:
            raise SqlError(2812, "Could not find stored procedure '%s'." % name)
        declared = json.loads(row[0][0])
        values = {'p_' + p: d for p, d in declared}
        for n, (key, v) in enumerate(args):
            values['p_' + (key or declared[n][0])] = v
        out = []
        self.exec_nodes(parse_batch(tokenize(row[0][1])), values, out, done_tok)
        return out

    def exec_statement(self, toks, values, out, done_tok):
        if toks and toks[0].kind == 'var' and len(toks) > 1 and toks[1].text == '=':
            toks = toks[2:]
        name = ''.join(t.text for t in toks[:1]) if toks else ''
        i = 1
        while i + 1 < len(toks) and toks[i].text == '.':
            name += '.' + ident(toks[i + 1])
            i += 2
        args = []
        for a in split_top(toks[i:]):
            key = None
            if len(a) > 2 and a[0].kind == 'var' and a[1].text == '=':
                key, a = a[0].text[1:].lower(), a[2:]
            a = [t for t in a if not is_w(t, 'OUTPUT', 'OUT')]
            used = set()
            v = self.query('SELECT ' + rewrite(a, self, used), {k: values.get(k) for k in used})[1][0][0]
            args.append((key, v))
        if name.strip('[]').lower() == 'sp_executesql':
            inner = {('p_' + k): v for k, v in args[2:] if k}
            out += self.batch(args[0][1], inner, done_tok)
        elif re.search(r'sp_tablecollations_(90|100)$', name, re.I):   # SqlBulkCopy: collation of each column
            rows = [(I4(n + 1), col, COLLATION if ti[0] == 0xE7 else None, 'Latin1_General_CI_AS' if ti[0] == 0xE7 else None)
                    for n, (col, ti, _) in enumerate(table_columns(self.conn, args[0][1].split('.')[-1].strip('[]')))]
            out += [result_set(['colid', 'name', 'tds_collation_100', 'collation_name'], rows, {}), done(done_tok, 0x10, 0xC1, len(rows))]
        else:
            out += self.call(name, args, done_tok)
        out.append(done(done_tok, 0))

    # ---- databases, backup and restore
    def create_database(self, name):
        with self.server.lock:
            if self.server.find(name):
                raise SqlError(1801, "Database '%s' already exists. Choose a different database name." % name)
            self.server.open(name, create=True).close()

    def drop_database(self, name):
        with self.server.lock:
            found = self.server.find(name)
            if not found or found[0] == 'master':
                raise SqlError(3701, "Cannot drop the database '%s', because it does not exist or you do not have permission." % name)
            if self.db == found[0]:
                raise SqlError(3702, "Cannot drop database \"%s\" because it is currently in use." % name)
            for s in list(self.server.sessions):
                if s is not self and s.db == found[0] and s.conn is not None:
                    s.conn.close()   # as ALTER DATABASE .. SET SINGLE_USER WITH ROLLBACK IMMEDIATE would
                    s.conn, s.db = None, 'master'
            for suffix in ('', '-wal', '-shm'):
                if os.path.exists(self.server.path(found[0]) + suffix):
                    os.remove(self.server.path(found[0]) + suffix)

    def name_of(self, t, values):
        """A name given as identifier, string or @variable."""
        if t.kind == 'var':
            key = 'p_' + t.text[1:].lower()
            if key not in values:
                raise SqlError(137, 'Must declare the scalar variable "%s".' % t.text)
            return str(values[key])
        if t.kind == 'str':
            return t.text.lstrip('Nn')[1:-1].replace("''", "'")
        return ident(t)

    def disk(self, toks, values):
        for i, t in enumerate(toks):
            if is_w(t, 'DISK') and toks[i + 1].text == '=':
                return self.name_of(toks[i + 2], values).replace('\\', os.sep)
        raise SqlError(102, "Incorrect syntax near 'DISK'.")

    def backup(self, name, path):
        found = self.server.find(name)
        if not found:
            raise SqlError(911, "Database '%s' does not exist." % name)
        if not os.path.isdir(os.path.dirname(os.path.abspath(path))):
            raise SqlError(3201, "Cannot open backup device '%s'. Operating system error 3(The system cannot find the path specified.)." % path)
        if os.path.exists(path):
            os.remove(path)
        src = self.server.open(found[0])
        dst = sqlite3.connect(path)
        try:
            src.backup(dst)
            dst.execute('PRAGMA journal_mode=DELETE')
            dst.execute('CREATE TABLE __backup (database_name TEXT, backup_date TEXT)')
            dst.execute("INSERT INTO __backup VALUES (?, strftime('%Y-%m-%d %H:%M:%f','now','localtime'))", (found[0],))
            dst.commit()
        finally:
            dst.close()
            src.close()

    def restore(self, toks, values, out, done_tok):
        path = self.disk(toks, values)
        if not os.path.exists(path):
            raise SqlError(3201, "Cannot open backup device '%s'. Operating system error 2(The system cannot find the file specified.)." % path)
        bak = sqlite3.connect(path)
        try:
            row = bak.execute('SELECT database_name FROM __backup').fetchone()
        except sqlite3.Error:
            raise SqlError(3241, "The media family on device '%s' is incorrectly formed." % path)
        what = toks[1].up
        if what in ('FILELISTONLY', 'HEADERONLY'):
            size = os.path.getsize(path)
            if what == 'FILELISTONLY':
                rows = [(row[0], self.server.path(row[0]), 'D', 'PRIMARY', decimal.Decimal(size), decimal.Decimal(2 ** 44), I8(1)),
                        (row[0] + '_log', self.server.path(row[0]) + '-wal', 'L', None, decimal.Decimal(0), decimal.Decimal(2 ** 41), I8(2))]
                names = ['LogicalName', 'PhysicalName', 'Type', 'FileGroupName', 'Size', 'MaxSize', 'FileId']
            else:
                rows = [(row[0], I4(1), decimal.Decimal(size))]
                names = ['DatabaseName', 'BackupType', 'BackupSize']
            bak.close()
            out += [result_set(names, rows, {}), done(done_tok, 0x10, 0xC1, len(rows))]
            return
        if what != 'DATABASE':
            raise SqlError(102, "Incorrect syntax near '%s'." % toks[1].text)
        name = self.name_of(toks[2], values)
        with self.server.lock:
            if self.server.find(name) and self.db.lower() == name.lower() and self.trancount:
                raise SqlError(3101, 'Exclusive access could not be obtained because the database is in use.')
            if not self.server.find(name):
                self.server.open(name, create=True).close()
            dst = self.server.open(self.server.find(name)[0])
            try:
                bak.backup(dst)
                dst.execute('DROP TABLE IF EXISTS __backup')
                dst.execute('PRAGMA journal_mode=WAL')
            finally:
                dst.close()
                bak.close()
        out += [error_token(3014, 'RESTORE DATABASE successfully processed.', 0, info=True), done(done_tok, 0)]

    # ---- sys views for tsql.rewrite
    def sys_view(self, view):
        def rows(cols, data):
            if not data:
                return 'SELECT %s WHERE 0' % ', '.join('NULL AS ' + c for c in cols)
            return ' UNION ALL '.join('SELECT ' + ', '.join('%s AS %s' % (v, c) for v, c in zip(r, cols)) for r in data)
        if view == 'databases':
            return rows(['name', 'database_id', 'state'], [(sql_str(n), i, 0) for n, i in self.server.databases()])
        if view == 'database_files':
            p = self.server.path(self.db)
            size = lambda f: (os.path.getsize(f) + 8191) // 8192 if os.path.exists(f) else 0
            return rows(['file_id', 'type', 'name', 'physical_name', 'size'],
                        [(1, 0, sql_str(self.db), sql_str(p), size(p)), (2, 1, sql_str(self.db + '_log'), sql_str(p + '-wal'), size(p + '-wal'))])
        if view in ('tables', 'objects', 'procedures'):
            kinds = {'tables': "type = 'table'", 'objects': "type IN ('table','view')", 'procedures': '0'}[view]
            data = [(sql_str(n), i) for n, i in self.conn.execute("SELECT name, rowid FROM sqlite_master WHERE %s AND name NOT LIKE '\\_\\_%%' ESCAPE '\\' AND name NOT LIKE 'sqlite%%'" % kinds)]
            if view != 'tables' and has_table(self.conn, '__procedures'):
                data += [(sql_str(n), i + 100000) for n, i in self.conn.execute('SELECT name, rowid FROM __procedures')]
            return rows(['name', 'object_id'], data)
        return Context.sys_view(self, view)


def finish(tokens):
    """Joins response tokens, marking every DONE but the last with DONE_MORE."""
    idx = [n for n, t in enumerate(tokens) if t[:1] in (b'\xfd', b'\xfe', b'\xff') and len(t) == 13]
    for n in idx[:-1]:
        t = tokens[n]
        tokens[n] = t[:1] + struct.pack('<H', struct.unpack('<H', t[1:3])[0] | 0x01) + t[3:]
    return b''.join(tokens)


def sql_error(e, sql):
    msg = str(e)
    m = re.search(r'no such table: (\S+)', msg)
    if m:
        return SqlError(208, "Invalid object name '%s'." % m.group(1))
    m = re.search(r'no such column: (\S+)', msg)
    if m:
        return SqlError(207, "Invalid column name '%s'." % m.group(1).split('.')[-1])
    if 'UNIQUE constraint failed' in msg:
        return SqlError(2627, 'Violation of PRIMARY KEY constraint. Cannot insert duplicate key (%s).' % msg, 14)
    if 'NOT NULL constraint failed' in msg:
        return SqlError(515, "Cannot insert the value NULL into column '%s'; column does not allow nulls. INSERT fails." % msg.split(': ')[-1])
    if 'FOREIGN KEY constraint failed' in msg:
        return SqlError(547, 'The statement conflicted with a FOREIGN KEY constraint.')
    if 'syntax error' in msg or 'near' in msg:
        return SqlError(102, 'Incorrect syntax (%s) in: %s' % (msg, sql[:2000]), 15)
    if 'database is locked' in msg:
        return SqlError(1222, 'Lock request time out period exceeded.')
    return SqlError(50000, '%s in: %s' % (msg, sql[:2000]))


def main():
    ap = argparse.ArgumentParser(description='SQL Server stand-in (TDS on 127.0.0.1, SQLite underneath)')
    ap.add_argument('--port', type=int, default=int(os.environ.get('SQLSERVER_PORT', 1433)))
    ap.add_argument('--data', default=os.environ.get('SQLSERVER_DATA', os.path.join(tempfile.gettempdir(), 'sqlserver-standin')))
    a = ap.parse_args()
    server = Server(a.data)
    ls = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
    ls.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    ls.bind(('127.0.0.1', a.port))
    ls.listen(64)
    print('READY %d' % ls.getsockname()[1], flush=True)
    while True:
        sock, _ = ls.accept()
        sock.setsockopt(socket.IPPROTO_TCP, socket.TCP_NODELAY, 1)
        threading.Thread(target=Session(server, sock).run, daemon=True).start()


if __name__ == '__main__':
    main()
