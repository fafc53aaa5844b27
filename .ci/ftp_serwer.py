# Serwer FTP dla programu na tej maszynie: pyftpdlib, jeden użytkownik z prawem zapisu.
# Sesja zaczyna się w trybie binarnym: ssz_ftp.FtpExists pyta o plik poleceniem SIZE, którego
# pyftpdlib nie przyjmuje w trybie ASCII, a FtpWebRequest z Mono nie wysyła przed nim TYPE I.
# Użycie: python3 ftp_serwer.py ADRES PORT UŻYTKOWNIK HASŁO FOLDER
import sys
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer

adres, port, uzytkownik, haslo, folder = sys.argv[1:6]


class Binarny(FTPHandler):
    def __init__(self, *args, **kwargs):
        super().__init__(*args, **kwargs)
        self._current_type = 'i'


Binarny.authorizer = DummyAuthorizer()
Binarny.authorizer.add_user(uzytkownik, haslo, folder, perm='elradfmwMT')
FTPServer((adres, int(port)), Binarny).serve_forever()
