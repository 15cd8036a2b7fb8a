#!/usr/bin/env python3
"""Stand-in for the USB LoRa gateway, with one reader behind it, that the device screens of LANLENOR
talk to (frmConfiguracaoGateway, frmConfiguracaoReader through ConversaGateway; the registration
screen's DUMP_CONFIG and receiver packets). A device is not rebuilt: this plays one on a
pseudo-terminal linked at --porta, answers the commands the program sends (local text commands,
remote JSON commands to the reader) from its own state, and sends the reader's telemetry packets
every `intervalo_envio` seconds.

    python3 dispositivo.py --porta /tmp/lanlenor-gateway [--gateway 900001] [--reader 1001]

Under Mono the program opens the pseudo-terminal only with stubs/dispositivo/pty_serial.c mapped in
(see PortaSerialPty.cs). Stops on SIGTERM/SIGINT."""
import argparse, json, os, select, signal, termios, threading, time, tty

FW = "4X 2.3.0"
CATEGORIAS = [(1, "Identificação", "Identification"), (2, "Rádio", "Radio"), (3, "Rede", "Network"),
              (4, "Sistema", "System"), (5, "Envio", "Telemetry"), (6, "Calibração", "Calibration")]
RESULTADOS = [(0, "Não calibrada", "Not calibrated"), (1, "Aprovada", "Approved"), (2, "Instalada", "Installed"),
              (10, "Recusada: sem modelo", "Refused: no model"), (11, "Recusada: sem espessura", "Refused: no thickness"),
              (12, "Recusada: sem calibração aprovada", "Refused: not approved")]


def par(pid, chave, cat, tipo, papel, pt, en, valor=None, **extra):
    p = dict(id=pid, p=chave, cat=cat, tipo=tipo, papel=papel, pt=pt, en=en, acesso="rw", valor=valor)
    p.update(extra)
    return p


def parametros():
    ps = [
        par(1, "apelido", 1, "texto", "ambos", "Apelido", "Nickname", "", local=True, remoto=True, max_texto=24, max_remoto=16, vazio=True),
        par(2, "profile", 2, "lista", "ambos", "Perfil de rádio", "Radio profile", 0, local=True, remoto=True, radio=True,
            ops=[(0, "LATAM 915"), (1, "EU 868"), (2, "US 915")]),
        par(3, "lora_sf", 2, "int", "gateway", "Fator de espalhamento", "Spreading factor", 9, local=True, radio=True, min=7, max=12),
        par(4, "lora_potencia", 2, "int", "gateway", "Potência", "Power", 14, local=True, radio=True, perigoso=True, min=2, max=20, un="dBm"),
        par(5, "wifi", 3, "texto", "gateway", "Rede Wi-Fi", "Wi-Fi network", "oficina", local=True, max_texto=32),
        par(6, "wifi_senha", 3, "senha", "gateway", "Senha Wi-Fi", "Wi-Fi password", "", local=True, acesso="wo", max_texto=32),
        par(7, "uplink_modo", 3, "lista", "gateway", "Saída dos dados", "Uplink", 0, local=True,
            ops=[(0, "Serial USB"), (1, "Wi-Fi"), (2, "MQTT")]),
        par(8, "intervalo_status", 4, "int", "gateway", "Intervalo de status", "Status interval", 60, local=True, min=10, max=3600, un="s", reinicio=True),
        par(9, "led", 4, "bool", "gateway", "LED", "LED", 1, local=True),
        par(10, "radio_em_uso", 2, "texto", "gateway", "Rádio em uso", "Radio in use", "", local=True, acesso="ro"),
        par(20, "versao_firmware", 1, "texto", "reader", "Versão do firmware", "Firmware version", FW, remoto=True, acesso="ro"),
        par(21, "sim", 1, "bool", "reader", "Leitura simulada", "Simulated reading", 0, remoto=True),
        par(22, "intervalo_envio", 5, "int", "reader", "Intervalo de envio", "Send interval", 3, remoto=True, min=1, max=3600, un="s"),
        par(23, "envio_entrada_1", 5, "bool", "reader", "Enviar entrada 1", "Send input 1", 1, remoto=True),
        par(24, "envio_entrada_2", 5, "bool", "reader", "Enviar entrada 2", "Send input 2", 0, remoto=True),
        par(25, "tx_potencia", 2, "int", "reader", "Potência do reader", "Reader power", 14, remoto=True, radio=True, lote=False, min=2, max=20, un="dBm"),
    ]
    for e in (1, 2):
        b, c = 100 + 20 * e, dict(remoto=True, entrada=e)
        s = "_%d" % e
        ps += [
            par(b, "cal_tipo" + s, 6, "int", "reader", "Tipo da sonda", "Probe type", 3, acesso="ro", cal="tipo", tipo_sonda=3, **c),
            par(b + 1, "cal_modelo" + s, 6, "int", "reader", "Modelo da sonda", "Probe model", 0, cal="modelo", catalogo_4x="modelos_sonda", **c),
            par(b + 2, "cal_ganho" + s, 6, "dec", "reader", "Ganho", "Gain", 1000, escala=1000, casas=3, min=1, max=100000, cal="dado_modelo", tecnico=True, **c),
            par(b + 3, "cal_offset" + s, 6, "dec", "reader", "Deslocamento", "Offset", 0, escala=100, casas=2, min=-10000, max=10000, un="mm", cal="dado_modelo", tecnico=True, **c),
            par(b + 4, "cal_espessura" + s, 6, "dec", "reader", "Espessura real", "Real thickness", 0, escala=100, casas=2, min=0, max=100000, un="mm", cal="dado_sonda", **c),
            par(b + 5, "cal_limite" + s, 6, "dec", "reader", "Desgaste limite", "Wear limit", 0, escala=100, casas=2, min=0, max=100000, un="mm", cal="dado_sonda", **c),
            par(b + 6, "cal_calibrar" + s, 6, "acao", "reader", "Calibrar", "Calibrate", None, acesso="wo", min=1, max=1, lote=False, cal="acao", **c),
            par(b + 7, "cal_confirmar" + s, 6, "acao", "reader", "Confirmar instalação", "Confirm installation", None, acesso="wo", min=1, max=1, lote=False, cal="confirmar", **c),
            par(b + 8, "cal_resultado" + s, 6, "lista", "reader", "Resultado", "Result", 0, acesso="ro", cal="resultado", ops=RESULTADOS, **c),
            par(b + 9, "cal_situacao" + s, 6, "lista", "reader", "Situação", "State", 0, acesso="ro", cal="resultado",
                ops=[(0, "Parada", "Stopped"), (1, "Medindo", "Measuring")], **c),
            par(b + 10, "cal_desgaste" + s, 6, "dec", "reader", "Desgaste", "Wear", 0, acesso="ro", escala=10, casas=1, un="mm", cal="resultado", **c),
            par(b + 11, "cal_numero" + s, 6, "int", "reader", "Número da calibração", "Calibration number", 0, cal="numero", **c),
        ]
    return ps


GRUPOS = [(1, "estado", "Estado", "State", "automatico", None), (5, "identificacao", "Identificação", "Identity", "automatico", None),
          (10, "entrada_1", "Entrada 1", "Input 1", "liga_desliga", "envio_entrada_1"),
          (11, "entrada_2", "Entrada 2", "Input 2", "liga_desliga", "envio_entrada_2")]
CAMPOS = [(1, "bateria_v", "Bateria", "Battery", "V", False, None), (1, "temperatura_c", "Temperatura", "Temperature", "°C", False, None),
          (1, "simulado", "Origem", "Origin", "", False, [(0, "Real"), (1, "Simulada")]),
          (5, "device_id", "Identificador", "Device id", "", False, None), (5, "apelido", "Apelido", "Nickname", "", False, None)]
for _e in (1, 2):
    CAMPOS += [(9 + _e, "c%d_espessura_mm" % _e, "%d - Espessura" % _e, "%d - Thickness" % _e, "mm", False, None),
               (9 + _e, "c%d_desgaste_mm" % _e, "%d - Desgaste" % _e, "%d - Wear" % _e, "mm", False, None),
               (9 + _e, "c%d_sinal_mv" % _e, "%d - Sinal" % _e, "%d - Signal" % _e, "mV", True, None),
               (9 + _e, "c%d_alarme" % _e, "%d - Alarme de desgaste" % _e, "%d - Wear alarm" % _e, "", False, None)]


class Aparelho:
    """Values of one device (the gateway or the reader): current, and what SAVE/save keeps over a reboot."""

    def __init__(self, papel, ident, catalogo):
        self.ident = ident
        self.params = {p["p"]: p for p in catalogo if p["papel"] in (papel, "ambos")
                       and (p.get("local") if papel == "gateway" else p.get("remoto"))}
        self.valores = {k: p["valor"] for k, p in self.params.items()}
        self.valores["apelido"] = "Gateway bancada" if papel == "gateway" else "Reader %d" % ident
        self.gravados = dict(self.valores)

    def legivel(self, p):
        return p["acesso"] != "wo" and p["tipo"] not in ("acao", "senha")

    def validar(self, p, v, remoto):
        """The value as the device keeps it, or None when it refuses it."""
        if p["tipo"] in ("texto", "senha"):
            limite = p.get("max_remoto") if remoto and p.get("max_remoto") else p.get("max_texto", 0)
            ok = isinstance(v, str) and (not limite or len(v) <= limite) and (v or p.get("vazio") or p["tipo"] == "senha")
            return v if ok else None
        if isinstance(v, bool) or not isinstance(v, int):
            return None
        if p["tipo"] == "bool" and v not in (0, 1):
            return None
        if p["tipo"] == "lista" and v not in [o[0] for o in p["ops"]]:
            return None
        if ("min" in p and v < p["min"]) or ("max" in p and v > p["max"]):
            return None
        return v

    def alterar(self, chave, v, remoto=False):
        """'ok', or why not: 'param_desconhecido', 'recusado' (read only), 'valor_invalido'."""
        p = self.params.get(chave)
        if p is None:
            return "param_desconhecido"
        if p["acesso"] == "ro":
            return "recusado"
        v = self.validar(p, v, remoto)
        if v is None:
            return "valor_invalido"
        if p["tipo"] == "acao":
            self.acao(p)
        else:
            self.valores[chave] = v
            if p.get("cal") in ("modelo", "dado_modelo", "dado_sonda"):
                self.valores["cal_resultado_%d" % p["entrada"]] = 0
        return "ok"

    def acao(self, p):
        e = p["entrada"]
        v = self.valores
        if p["cal"] == "acao":
            r = 10 if v["cal_modelo_%d" % e] <= 0 else 11 if v["cal_espessura_%d" % e] <= 0 else 1
            v["cal_resultado_%d" % e] = r
            v["cal_situacao_%d" % e] = 1 if r == 1 else 0
        else:
            ok = v["cal_resultado_%d" % e] in (1, 2) and v["cal_numero_%d" % e] > 0
            v["cal_resultado_%d" % e] = 2 if ok else 12


class Gateway:
    def __init__(self, fd, escravo, gateway_id, reader_id):
        self.fd, self.escravo, self.trava = fd, escravo, threading.Lock()
        self.idioma = "pt"
        cat = parametros()
        self.catalogo = cat
        self.gw = Aparelho("gateway", gateway_id, cat)
        self.aplicar_radio()
        self.rd = Aparelho("reader", reader_id, cat)
        self.fila = []
        self.enviados = 0
        self.ultimo = None
        self.dormindo_ate = 0.0
        self.gw_reiniciando = False
        # The reader is heard once before the port appears, as by a gateway already at work: a
        # screen that lists the readers on opening finds it however fast it opens.
        self.proximo = time.time() + self.rd.valores["intervalo_envio"]
        self.pacote()

    # ---- output -------------------------------------------------------------------------------
    def enviar(self, obj):
        linha = (obj if isinstance(obj, str) else json.dumps(obj, ensure_ascii=False, separators=(",", ":"))) + "\n"
        dados = linha.encode("utf-8")
        with self.trava:
            while dados:
                try:
                    dados = dados[os.write(self.fd, dados):]
                except BlockingIOError:
                    # A line full for a minute is taken as one nobody reads: what waits on it is dropped.
                    if not select.select([], [self.fd], [], 60)[1]:
                        termios.tcflush(self.escravo, termios.TCIFLUSH)

    # ---- input --------------------------------------------------------------------------------
    def linha(self, texto):
        texto = texto.strip()
        if not texto or self.gw_reiniciando:
            return
        if texto.startswith("{"):
            try:
                pedido = json.loads(texto)
            except ValueError:
                return self.enviar({"ok": False, "err": "json_invalido"})
            return self.remoto(pedido)
        cmd, _, arg = texto.partition("=")
        f = getattr(self, "cmd_" + cmd.lower(), None)
        if f is None:
            return self.enviar("ERRO comando desconhecido: " + cmd)
        f(arg)

    def texto(self, pt, en):
        return pt if self.idioma == "pt" else en

    def cmd_catalogo(self, idioma):
        self.idioma = idioma
        base = {"cmd": "catalogo"}
        self.enviar(dict(base, item="inicio", versao=3, fw=FW, idioma=idioma, papel=1, papel_nome="gateway",
                         device_id=self.gw.ident, rapido=1))
        for cid, pt, en in CATEGORIAS:
            self.enviar(dict(base, item="categoria", id=cid, nome=self.texto(pt, en)))
        for gid, chave, pt, en, modo, param in GRUPOS:
            self.enviar(dict(base, item="grupo", id=gid, chave=chave, nome=self.texto(pt, en), desc=self.texto(pt, en), modo=modo, param=param))
        for gid, chave, pt, en, un, tecnico, ops in CAMPOS:
            self.enviar(dict(base, item="campo", grupo=gid, chave=chave, nome=self.texto(pt, en), un=un, tecnico=tecnico,
                             ops=[{"v": o[0], "t": o[1]} for o in ops or []]))
        for p in self.catalogo:
            item = dict(base, item="param", id=p["id"], p=p["p"], cat=p["cat"], nome=self.texto(p["pt"], p["en"]),
                        desc=self.texto(p["pt"], p["en"]), tipo=p["tipo"], acesso=p["acesso"], papel=p["papel"])
            for k in ("min", "max", "escala", "casas", "un", "max_texto", "max_remoto", "entrada", "cal", "catalogo_4x", "tipo_sonda"):
                if k in p:
                    item[k] = p[k]
            for k in ("vazio", "remoto", "local", "perigoso", "radio", "reinicio", "tecnico"):
                item[k] = bool(p.get(k))
            if p.get("lote") is False:
                item["lote"] = False
            if "ops" in p:
                item["ops"] = [{"v": o[0], "t": self.texto(o[1], o[-1])} for o in p["ops"]]
            self.enviar(item)
        self.enviar(dict(base, item="fim", ok=True))

    def cmd_dump_config(self, _):
        g = self.gw.valores
        self.enviar({"cmd": "dump_config", "ident": {"device_id": self.gw.ident, "papel": 1}, "firmware": FW,
                     "papel": "gateway", "device_id": str(self.gw.ident), "apelido": g["apelido"]})

    def cmd_param_ler(self, _):
        for k, p in self.gw.params.items():
            if self.gw.legivel(p):
                self.enviar({"cmd": "param_ler", "p": k, "v": self.gw.valores[k]})
        self.enviar({"cmd": "param_ler", "fim": True})

    def cmd_param_alterar(self, arg):
        chave, _, bruto = arg.partition(",")
        p = self.gw.params.get(chave)
        v = bruto
        if p is not None and p["tipo"] not in ("texto", "senha"):
            try:
                v = json.loads(bruto)
            except ValueError:
                v = None
        r = self.gw.alterar(chave, v)
        self.enviar({"cmd": "param_alterar", "p": chave, "ok": r == "ok"} if r == "ok" else
                    {"cmd": "param_alterar", "p": chave, "ok": False, "err": r})

    def cmd_save_all(self, _):
        self.gw.gravados = dict(self.gw.valores)
        self.enviar({"cmd": "save_all", "ok": True})

    def aplicar_radio(self):
        v = self.gw.valores
        v["radio_em_uso"] = "SF%d %d dBm perfil %d" % (v["lora_sf"], v["lora_potencia"], v["profile"])

    def cmd_apply_lora(self, _):
        self.aplicar_radio()
        self.enviar({"cmd": "apply_lora", "acao": "apply_lora", "ok": True})

    def cmd_sensores_lista(self, _):
        sensores = []
        if self.ultimo is not None:
            sensores.append({"device_id": self.rd.ident, "apelido": self.rd.valores["apelido"], "recebidos": self.enviados,
                             "perdidos": 0, "perda_pct": 0.0, "duplicados": 0, "rssi_dbm": -71, "snr_db": 9.5,
                             "visto_ha_s": int(time.time() - self.ultimo)})
        self.enviar({"cmd": "sensores_lista", "sensores": sensores})

    def cmd_fila_status(self, _):
        agora = time.time()
        self.enviar({"cmd": "fila_status", "itens": [{"dst": i["dst"], "comando": i["comando"], "tentativas": i["tentativas"],
                                                      "idade_s": int(agora - i["desde"]), "origem": "usb"} for i in self.fila]})

    def cmd_fila_limpar(self, _):
        self.fila = []
        self.enviar({"cmd": "fila_limpar", "ok": True})

    def cmd_reboot(self, _):
        self.enviar({"cmd": "reboot", "acao": "reboot", "ok": True})
        self.gw_reiniciando = True

        def voltar():
            time.sleep(1.5)
            self.gw.valores = dict(self.gw.gravados)
            self.aplicar_radio()
            self.gw_reiniciando = False
            self.enviar({"cmd": "boot", "boot": True, "fw": FW, "device_id": self.gw.ident})
        threading.Thread(target=voltar, daemon=True).start()

    # ---- remote commands to the reader ---------------------------------------------------------
    OPS = {"get": 16, "set": 17, "save": 18, "reboot": 19, "dump": 20, "set_lote": 21}

    def remoto(self, pedido):
        if "op" not in pedido:
            return self.enviar({"ok": False, "err": "op_ausente"})
        if "dst" not in pedido:
            return self.enviar({"ok": False, "err": "dst_ausente"})
        nome, dst = pedido["op"], pedido["dst"]
        op = self.OPS.get(nome)
        if op is None:
            return self.enviar({"ok": False, "op": nome, "err": "op_desconhecida"})
        resposta = {"op": op, "dst": dst}
        if "p" in pedido:
            resposta["p"] = pedido["p"]
        if dst != self.rd.ident:
            # Nobody by that id is heard: the command waits in the queue.
            self.fila.append({"dst": dst, "comando": json.dumps(pedido, separators=(",", ":")), "tentativas": 1, "desde": time.time()})
            return self.enviar(dict(resposta, ok=False, fila=True, err="dst_ausente_na_rede"))
        if time.time() < self.dormindo_ate:
            return  # rebooting reader: the radio message is lost and the program times out
        time.sleep(0.05)
        self.enviar(dict(resposta, **getattr(self, "op_" + nome)(pedido)))

    def op_get(self, pedido):
        p = self.rd.params.get(pedido.get("p"))
        if p is None:
            return {"ok": False, "err": "nack", "nack_cod": 1}
        if not self.rd.legivel(p):
            return {"ok": False, "err": "sem_leitura"}
        return {"ok": True, "v": self.rd.valores[p["p"]]}

    def op_set(self, pedido):
        r = self.rd.alterar(pedido.get("p"), pedido.get("v"), remoto=True)
        if r == "param_desconhecido":
            return {"ok": False, "err": "nack", "nack_cod": 1}
        return {"ok": True} if r == "ok" else {"ok": False, "err": r}

    def op_save(self, _):
        self.rd.gravados = dict(self.rd.valores)
        return {"ok": True}

    def op_reboot(self, _):
        self.rd.valores = dict(self.rd.gravados)
        self.dormindo_ate = time.time() + 2
        self.proximo = self.dormindo_ate + 0.5
        return {"ok": True}

    def op_dump(self, _):
        return {"ok": True, "v": {k: self.rd.valores[k] for k, p in self.rd.params.items() if self.rd.legivel(p)}}

    def op_set_lote(self, pedido):
        r = {}
        for chave, v in (pedido.get("v") or {}).items():
            p = self.rd.params.get(chave)
            r[chave] = "fora_do_lote" if p is not None and p.get("lote") is False else self.rd.alterar(chave, v, remoto=True)
        return {"ok": True, "r": r}

    # ---- telemetry ----------------------------------------------------------------------------
    def pacote(self):
        v = self.rd.valores
        self.enviados += 1
        agora = time.time()
        intervalo = int((agora - self.ultimo) * 1000) if self.ultimo else v["intervalo_envio"] * 1000
        self.ultimo = agora
        grupos = [1, 5] + [9 + e for e in (1, 2) if v["envio_entrada_%d" % e]]
        dados = {"device_id": self.rd.ident, "bateria_v": 3.61, "simulado": bool(v["sim"]),
                 "grupo_1": {"bateria_v": 3.61, "temperatura_c": 24.5, "simulado": v["sim"]},
                 "grupo_5": {"device_id": self.rd.ident, "apelido": v["apelido"]}}
        for e in (1, 2):
            # Wear grows while the input measures, one tenth of a millimetre a packet.
            if v["cal_situacao_%d" % e] == 1:
                v["cal_desgaste_%d" % e] += 1
            desgaste = v["cal_desgaste_%d" % e] / 10.0
            if 9 + e in grupos:
                dados["grupo_%d" % (9 + e)] = {
                    "c%d_espessura_mm" % e: round(max(0.0, v["cal_espessura_%d" % e] / 100.0 - desgaste), 2),
                    "c%d_desgaste_mm" % e: desgaste, "c%d_sinal_mv" % e: 812,
                    "c%d_alarme" % e: v["cal_limite_%d" % e] > 0 and desgaste * 100 >= v["cal_limite_%d" % e]}
        sondas = [{"canal": e, "tipo": v["cal_tipo_%d" % e], "estado": "ok" if v["cal_situacao_%d" % e] == 1 else "parada",
                   "desgaste_mm": v["cal_desgaste_%d" % e] / 10.0} for e in (1, 2)]
        self.enviar({"grupos_envio": grupos, "dados": dados, "intervalo_desde_envio_anterior_ms": intervalo, "sondas": sondas,
                     "analise_recepcao": {"rssi_dbm": -71, "snr_db": 9.5}})

    def relogio(self, dono):
        while True:
            time.sleep(0.1)
            if dono and not os.path.exists("/proc/%d" % dono):
                os._exit(0)  # the process it was plugged into is gone (a killed test run): unplug
            if not self.gw_reiniciando and time.time() >= max(self.proximo, self.dormindo_ate):
                self.proximo = time.time() + self.rd.valores["intervalo_envio"]
                self.pacote()


def main():
    a = argparse.ArgumentParser(description=__doc__.split("\n")[0])
    a.add_argument("--porta", required=True, help="path of the serial port to create (a link to the pseudo-terminal)")
    a.add_argument("--gateway", type=int, default=900001, help="device id of the gateway")
    a.add_argument("--reader", type=int, default=1001, help="device id of the reader behind it")
    a.add_argument("--dono", type=int, default=0, help="exit when the process with this id is gone")
    args = a.parse_args()

    mestre, escravo = os.openpty()
    tty.setraw(escravo)
    os.set_blocking(mestre, False)
    def parar(*_):
        raise KeyboardInterrupt
    signal.signal(signal.SIGTERM, parar)
    gw = Gateway(mestre, escravo, args.gateway, args.reader)
    threading.Thread(target=gw.relogio, args=(args.dono,), daemon=True).start()
    if os.path.lexists(args.porta):
        os.remove(args.porta)
    os.symlink(os.ttyname(escravo), args.porta)
    print("dispositivo: gateway %d, reader %d on %s" % (args.gateway, args.reader, args.porta), flush=True)
    resto = b""
    try:
        while True:
            select.select([mestre], [], [], 1)
            try:
                resto += os.read(mestre, 4096)
            except (BlockingIOError, OSError):
                continue
            *linhas, resto = resto.split(b"\n")
            for l in linhas:
                gw.linha(l.decode("utf-8", "replace"))
    except KeyboardInterrupt:
        pass
    finally:
        if os.path.islink(args.porta):
            os.remove(args.porta)


if __name__ == "__main__":
    main()
