// Stand-in for the MQTT broker that the program talks to (ws://<host>:8083/mqtt): a local broker
// over WebSocket built on aedes. It is a stand-in for runs and tests; it accepts any credentials.
import { Aedes } from 'aedes'
import { createServer } from 'aedes-server-factory'

const port = Number(process.env.MQTT_WS_PORT || 8083)
const aedes = await Aedes.createBroker()
createServer(aedes, { ws: true }).listen(port, () => console.log(`MQTT broker on ws://localhost:${port}/mqtt`))
