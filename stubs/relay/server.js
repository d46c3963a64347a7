// Stand-in for the socket.io server on port 1337 that the phone app and the display talk through,
// which is not part of the project. It forwards what one side emits to the other connected sockets.
const { Server } = require('socket.io');

// The name each event is emitted under, and the name it is forwarded under.
const forwards = {
  voiceMessage: 'voiceMessageFromServer',
  updatePhoto: 'updatePhoto',
  alarmOn: 'alarmOn',
  alarmOff: 'alarmOff',
};

const port = Number(process.env.PORT) || 1337;
// allowEIO3: SocketIoClientDotNet, in the display and the phone app, speaks Engine.IO 3.
// Photos and voice messages travel as base64 strings of several MB.
const io = new Server(port, { allowEIO3: true, maxHttpBufferSize: 1e8 });

io.on('connection', (socket) => {
  socket.on('hi', (data) => console.log('hi', data));
  for (const [from, to] of Object.entries(forwards)) {
    socket.on(from, (data) => {
      console.log(from);
      socket.broadcast.emit(to, data);
    });
  }
});

console.log(`Relay listening on port ${port}`);
